/*
 * Holds the fixed onboarding screens, each with texts and the profile property it goes with. The
 * list is built on the first read of Slides and then kept.
 */
using System.Collections.Generic;

namespace SelneNix
{
    public class OnBoardingSlide
    {
        /// <summary>
        /// Stays null until Slides is first read.
        /// </summary>
        static List<OnBoardingSlide> slides;

        public int Id { get; set; }

        public string Title { get; set; }

        public string Label { get; set; }

        public string ButtonText { get; set; }

        public string Explanation { get; set; }

        public ProfileProperty ProfileProperty { get; set; }

        /// <summary>
        /// Every read after the first returns the same list instance, so a change a caller makes to
        /// it, or to its slides, is seen by later readers.
        /// </summary>
        public static List<OnBoardingSlide> Slides
        {
            get
            {
                if (slides == null)
                {
                    slides = new List<OnBoardingSlide>
                    {
                        new OnBoardingSlide
                        {
                            // Ids match list positions, 0 and 1. The first slide has no
                            // Explanation, and the second carries one.
                            Id = 0,
                            Title = "Hoe mag ik je aanspreken?",
                            Label = "Voornaam",
                            ButtonText = "Volgende",
                            ProfileProperty = ProfileProperty.FirstName,
                            Explanation = null
                        },
                        new OnBoardingSlide
                        {
                            Id = 1,
                            Title = "Mag ik je e-mailadres?",
                            Label = "E-mailadres",
                            ButtonText = "Volgende",
                            ProfileProperty = ProfileProperty.Email,
                            Explanation = "We gebruiken je e-mailadres alleen om contact met je op te kunnen nemen over de SelneNix app en na toestemming, om je te informeren over relevante onderwerpen."
                        }
                    };
                }

                return slides;
            }
        }
    }
}
