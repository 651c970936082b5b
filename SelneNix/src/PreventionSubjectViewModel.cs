/*
 * Holds a subject and its progress, both raising change notifications. A missing progress is
 * replaced by one with Progress 0, so readers of PreventionSubjectProgress get an object even when
 * none was given.
 */
using System;
using ReactiveUI;

namespace SelneNix
{
    public class PreventionSubjectViewModel : ReactiveObject
    {
        private PreventionSubject _preventionSubject;
        public PreventionSubject PreventionSubject
        {
            get { return _preventionSubject; }
            set { this.RaiseAndSetIfChanged(ref _preventionSubject, value); }
        }

        PreventionSubjectProgress _preventionSubjectProgress;
        public PreventionSubjectProgress PreventionSubjectProgress
        {
            get { return _preventionSubjectProgress; }
            set { this.RaiseAndSetIfChanged(ref _preventionSubjectProgress, value); }
        }

        public PreventionSubjectViewModel(
            PreventionSubject preventionSubject,
            PreventionSubjectProgress progress = null
        )
        {
            PreventionSubject = preventionSubject;
            PreventionSubjectProgress = progress ?? new PreventionSubjectProgress
            {
                Progress = 0,
            };
        }
    }
}
