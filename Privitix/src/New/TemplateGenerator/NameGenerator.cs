/*
 * Builds file names from a template by replacing each percent sign followed by one word character
 * with text from a per-letter resolver table. Date and time letters read the date-time provider, W
 * asks the screenshot info, and R draws characters from the randomizer. Both providers are created
 * with defaults on first read and can each be set once, but only before that read. Unknown letters
 * leave their token unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Garsatra.New.TemplateGenerator {
    internal class NameGenerator : INameGenerator {
        private IScreenshotInfo screenshotInfo;
        private IDateTimeProvider dateTimeProvider;
        private IRandomizer randomizer;
        /// <summary>
        /// Keys are case-sensitive single letters, so Y and y, or M and m, resolve differently.
        /// </summary>
        private Dictionary<string, ResolveSpecDelegate> resolvers;
        private delegate string ResolveSpecDelegate();

        public NameGenerator(IScreenshotInfo theScreenshotInfo) {
            if (theScreenshotInfo == null) {
                throw new ArgumentNullException("theScreenshotInfo");
            }
            screenshotInfo = theScreenshotInfo;
            // Evaluator reads this table, so it must be filled before any CreateName call.
            CreateResolvers();
        }

        public IDateTimeProvider DateTimeProvider {
            protected get {
                if (dateTimeProvider == null) {
                    dateTimeProvider = new LocalDateTimeProvider();
                }
                return dateTimeProvider;
            }
            // The getter installs a default on first read, so setting this after any date token
            // has been resolved throws ArgumentException.
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                if (dateTimeProvider != null) {
                    throw new ArgumentException("DateTimeProvider is already set");
                }
                dateTimeProvider = value;
            }
        }

        public IRandomizer Randomizer {
            protected get {
                if (randomizer == null) {
                    randomizer = new Randomizer();
                }
                return randomizer;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                if (randomizer != null) {
                    throw new ArgumentException("Randomizer is already set");
                }
                randomizer = value;
            }
        }

        private void CreateResolvers() {
            // Date fields are zero-padded: hour 9 gives 09, and y keeps the year modulo 100, so a
            // year ending in 7 gives 07. Each token reads the provider separately.
            resolvers = new Dictionary<string, ResolveSpecDelegate>() {
                {"Y", () => { return String.Format("{0:D4}", DateTimeProvider.Year); }},
                {"y", () => { return String.Format("{0:D2}", (DateTimeProvider.Year%100)); }},
                {"m", () => { return String.Format("{0:D2}", DateTimeProvider.Month); }},
                {"d", () => { return String.Format("{0:D2}", DateTimeProvider.Day); }},
                {"H", () => { return String.Format("{0:D2}", DateTimeProvider.Hour); }},
                {"M", () => { return String.Format("{0:D2}", DateTimeProvider.Minutes); }},
                {"S", () => { return String.Format("{0:D2}", DateTimeProvider.Seconds); }},
                {"W", () => { return String.Format("{0}", screenshotInfo.ResolveSpecifier("W")); }},
                {"R", () => {
                        StringBuilder builder = new StringBuilder();
                        // Five draws per R token, so two R tokens in one template give independent
                        // strings.
                        for (int i = 0; i < 5; ++i) {
                            builder.Append(Randomizer.GetRandomLetterOrDigit());
                        }
                        return builder.ToString();
                    }
                },
            };
        }

        public string CreateName(string template) {
            if (template == null) {
                throw new ArgumentNullException("template");
            }
            // Matches a percent sign and exactly one word character, left to right without
            // overlap: in %Yx only %Y is replaced, and a lone % stays.
            Regex regex = new Regex("%(?<spec>\\w)");
            return regex.Replace(template, Evaluator);
        }

        private string Evaluator(Match match) {
            string specifier = match.Groups["spec"].Value;
            // The default keeps the whole match: %H%M_%q with hour 9 and minute 5 becomes 0905_%q.
            string resolvedString = match.Value;
            ResolveSpecDelegate del;
            if (resolvers.TryGetValue(specifier, out del)) {
                resolvedString = del();
            }
            return resolvedString;
        }
    }
}
