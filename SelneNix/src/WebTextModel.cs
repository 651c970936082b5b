/*
 * Plain settable text, font size, width and a text colour held as separate red, green and blue
 * floats; no JSON attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ReactiveUI;

namespace SelneNix
{
    public class WebTextModel
    {
		public float FontSize { get; set; }
        public string Text { get; set; }
        public float TextColorRed { get; set; }
        public float TextColorGreen { get; set; }
        public float TextColorBlue { get; set; }
        public float Width { get; set; }
    }
}
