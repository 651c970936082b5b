/*
 * Copies a tool's title, image, description and URL into read-only properties once at
 * construction, and keeps the tool itself; later changes to the tool are not reflected.
 */
using ReactiveUI;

namespace SelneNix
{
    public class PreventionToolViewModel : ReactiveObject
    {
        public string Title { get; }
        public string ImageUrl { get; }
        public string Description { get; }
        public string Url { get; }
        public PreventionTool PreventionTool { get; }
        public PreventionToolViewModel(PreventionTool preventionTool)
        {
            Title = preventionTool.Title;
            ImageUrl = preventionTool.Image;
            Description = preventionTool.Description;
            Url = preventionTool.Url;
            PreventionTool = preventionTool;
        }
    }
}
