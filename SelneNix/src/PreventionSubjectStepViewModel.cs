/*
 * Wraps one step for the overview lists. The title, image URL and status icon are derived from the
 * step through WhenAnyValue, so they follow changes to those step properties.
 */
using System.Reactive.Linq;
using ReactiveUI;

namespace SelneNix
{
    public class PreventionSubjectStepViewModel : ReactiveObject
    {
        const string checkSign = "CircleCheckmark";
        const string inProgress = "InProgress";
        public readonly PreventionSubject PreventionSubject;
        public readonly PreventionSubjectStep PreventionSubjectStep;

        private ObservableAsPropertyHelper<string> _titleLabel;
        public string TitleLabel => _titleLabel.Value;

        private ObservableAsPropertyHelper<string> _imageUrl;
        public string ImageUrl => _imageUrl.Value;

        private ObservableAsPropertyHelper<string> _icon;
        public string Icon => _icon.Value;

        public PreventionSubjectStepViewModel(PreventionSubject subject, PreventionSubjectStep step)
        {
            PreventionSubject = subject;
            PreventionSubjectStep = step;

            this.WhenAnyValue(vm => vm.PreventionSubjectStep.Title)
                .ToProperty(this, vm => vm.TitleLabel, out _titleLabel);
            this.WhenAnyValue(vm => vm.PreventionSubjectStep.OverviewImage)
                .ToProperty(this, vm => vm.ImageUrl, out _imageUrl);

            // New and Skipped emit nothing, so Icon keeps its previous value, which is null at
            // first. Reminder maps to "InProgress", and every other status, e.g. Finished, maps to
            // "CircleCheckmark".
            this.WhenAnyValue(vm => vm.PreventionSubjectStep.Status)
                .Where(status => !(status == PreventionSubjectStepStatus.New || status == PreventionSubjectStepStatus.Skipped))
                .Select(
                    (status) => status == PreventionSubjectStepStatus.Reminder ? inProgress : checkSign
                )
                .ToProperty(this, vm => vm.Icon, out _icon);
        }
    }
}
