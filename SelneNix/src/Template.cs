namespace SelneNix
{
    /// <summary>
    /// The HTML page that shows a step's description (Model) in a web view.
    /// </summary>
    public class Template
    {
        public string Model { get; set; }

        public string GenerateString() =>
            "<!DOCTYPE html><html><head><meta charset=\"utf-8\">"
            + "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">"
            + "</head><body style=\"font-family:sans-serif;font-size:16px;line-height:1.5;color:#333;margin:0;padding:0 16px\">" + Model + "</body></html>";
    }
}
