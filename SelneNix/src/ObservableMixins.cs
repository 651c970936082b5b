using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace SelneNix
{
    public static class ObservableMixins
    {
        public static IObservable<Unit> SelectUnit<T>(this IObservable<T> source) =>
            source.Select(_ => Unit.Default);

        /// <summary>
        /// Hands every value to the interaction; disposing stops the handling.
        /// </summary>
        public static IDisposable HandleInteraction<TInput, TOutput>(this IObservable<TInput> source, Interaction<TInput, TOutput> interaction) =>
            source.SelectMany(input => interaction.Handle(input)).Subscribe();
    }
}
