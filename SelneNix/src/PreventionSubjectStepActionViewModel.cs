/*
 * Wraps one step action for display. The title is copied from the action at construction, and an
 * active flag is supplied by the caller. All setters are private, so the values stay fixed after
 * construction, and later changes to the action's Title are not reflected.
 */
using ReactiveUI;

namespace SelneNix
{
    public class PreventionSubjectStepActionViewModel : ReactiveObject
    {
        bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            private set { this.RaiseAndSetIfChanged(ref _isActive, value); }
        }
        string _title;
        public string Title
        {
            get { return _title; }
            private set { this.RaiseAndSetIfChanged(ref _title, value); }
        }
        PreventionSubjectAction _preventionSubjectAction;
        public PreventionSubjectAction PreventionSubjectAction
        {
            get { return _preventionSubjectAction; }
            private set { this.RaiseAndSetIfChanged(ref _preventionSubjectAction, value); }
        }
        public PreventionSubjectStepActionViewModel(PreventionSubjectAction preventionSubjectAction, bool isActive)
        {
            PreventionSubjectAction = preventionSubjectAction;
            Title = preventionSubjectAction.Title;
            IsActive = isActive;
        }
    }
}
