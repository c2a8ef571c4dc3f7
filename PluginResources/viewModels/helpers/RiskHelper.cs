/*
 * Converts risk data into values and WPF visuals. It combines likelihood and consequence scores
 * into a Levels value, and turns mitigation status strings into RiskLevels and then into a vector
 * icon from a XAML resource dictionary. It also maps levels to hex colour strings and to
 * Description attribute text. The methods are stateless and share no state; string input goes
 * through enum parsing or int.Parse before it is mapped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PluginResources.dataStructures;

namespace PluginResources.viewModels.helpers
{
    static class RiskHelper
    {
        /// <summary>
        /// Casts both enums to their underlying ints and uses the integer overload, so both
        /// overloads share the same thresholds.
        /// </summary>
        internal static Levels CalculateLevelOfRisk(Levels likelihood, Levels consequence)
        {
            return CalculateLevelOfRisk((int)likelihood, (int)consequence);
        }

        internal static Levels CalculateLevelOfRisk(int likelihood, int consequence)
        {
            // If either score is UNSET, the method returns before summing, so an unset value is
            // never added in as a number.
            if (likelihood == (int)Levels.UNSET || consequence == (int)Levels.UNSET)
            {
                return Levels.UNSET;
            }

            // The thresholds apply to the sum of the two ints: a sum of 7 or more is VERY_HIGH, 6 is
            // HIGH, 3 to 5 is MODERATE, 2 is LOW, and 1 or less is VERY_LOW.
            int sum = likelihood + consequence;
            // Example: ints 2 and 4 sum to 6, which fails the first test but passes sum > 5,
            // giving HIGH.
            if (sum > 6)
            {
                return Levels.VERY_HIGH;
            }
            else if (sum > 5)
            {
                return Levels.HIGH;
            }
            else if (sum > 2)
            {
                return Levels.MODERATE;
            }
            else if (sum > 1)
            {
                return Levels.LOW;
            }
            else
            {
                return Levels.VERY_LOW;
            }
        }

        /// <summary>
        /// The resource dictionary is loaded again from the pack URI on every call. The status
        /// string goes through ParseRiskLevelsEnum, so a null or unrecognised string shows the
        /// UNMITIGATED icon instead of throwing.
        /// </summary>
        internal static Viewbox GetIconViewbox(string mitigationStatus, Brush color, int height, int width)
        {
            // Loads the resource file
            ResourceDictionary dict = new ResourceDictionary
            {
                Source = new Uri("/PluginResources;component/resources/styles/Resources.xaml",
                                 UriKind.RelativeOrAbsolute)
            };

            // String to the RiskLevels enumaration
            RiskLevels status = ParseRiskLevelsEnum(mitigationStatus);

            // Select the svg path according to the current risk level
            Geometry icon;
            switch (status)
            {
                case RiskLevels.UNMITIGATED:
                    // The as-cast yields null when the resource is not a Geometry, which leaves
                    // the Path with no data.
                    icon = dict["NewReleases"] as Geometry;
                    break;
                case RiskLevels.PROPOSED:
                    icon = dict["ErrorOutline"] as Geometry;
                    break;
                case RiskLevels.AGREED_PARTIAL:
                    icon = dict["Error"] as Geometry;
                    break;
                case RiskLevels.AGREED_FULLY:
                    icon = dict["CheckCircle"] as Geometry;
                    break;
                case RiskLevels.REJECTED:
                    icon = dict["SyncProblem"] as Geometry;
                    break;
                case RiskLevels.VOID:
                    icon = dict["CircledX"] as Geometry;
                    break;
                default:
                    // Parsing falls back to UNMITIGATED for text it cannot parse, so this is
                    // reached mainly for numeric text: "99" parses to an unnamed RiskLevels value
                    // and lands here.
                    throw new Exception("Risk level is not supported");
            }

            // Stroke and Fill take the same brush, and the Viewbox scales the geometry to the
            // given height and width.
            return new Viewbox
            {
                Child = new Path
                {
                    Stroke = color,
                    Fill = color,
                    Data = icon
                },
                Height = height,
                Width = width
            };
        }

        /// <summary>
        /// Enum.IsDefined accepts only ints that match a named Levels member; any other int becomes
        /// UNSET instead of an unnamed cast value.
        /// </summary>
        internal static Levels ParseLevelsEnum(int id)
        {
            if (Enum.IsDefined(typeof(Levels), id))
            {
                return (Levels)id;
            }
            else
            {
                return Levels.UNSET;
            }
        }

        /// <summary>
        /// Null or empty text and text that Enum.Parse rejects both fall back to UNMITIGATED.
        /// Parsing ignores case, so "proposed" yields PROPOSED.
        /// </summary>
        public static RiskLevels ParseRiskLevelsEnum(string inString)
        {
            if (string.IsNullOrEmpty(inString))
            {
                return RiskLevels.UNMITIGATED;
            }

            try
            {
                return (RiskLevels)Enum.Parse(typeof(RiskLevels), inString, true);
            }
            catch (Exception)
            {
                return RiskLevels.UNMITIGATED;
            }
        }

        /// <summary>
        /// UNMITIGATED and any unlisted value give an empty string. The other members give their
        /// lowercased name, e.g. AGREED_FULLY becomes "agreed_fully".
        /// </summary>
        internal static string ToStringRiskLevel(this RiskLevels riskLevels)
        {
            switch (riskLevels)
            {
                case RiskLevels.UNMITIGATED:
                    return "";
                case RiskLevels.PROPOSED:
                case RiskLevels.AGREED_PARTIAL:
                case RiskLevels.AGREED_FULLY:
                case RiskLevels.REJECTED:
                case RiskLevels.VOID:
                    return riskLevels.ToString().ToLower();
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns a hex colour string per level; a Levels value with no case here gives an empty
        /// string.
        /// </summary>
        internal static string GetRiskLevelColor(Levels riskLevel)
        {
            switch (riskLevel)
            {
                case Levels.UNSET:
                    return "#4e7496";
                case Levels.VERY_LOW:
                    return "#7ca687";
                case Levels.LOW:
                    return "#96c858";
                case Levels.MODERATE:
                    return "#f6e985";
                case Levels.HIGH:
                    return "#f7bb83";
                case Levels.VERY_HIGH:
                    return "#c27676";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reflects over the public fields of T and yields the first Description of each field that
        /// has one. Fields without a Description are skipped.
        /// </summary>
        internal static IEnumerable<String> GetRiskLevelStrings<T>()
        {
            Type type = typeof(T);
            foreach (FieldInfo fi in type.GetFields())
            {
                var attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                if (attributes != null && attributes.Any())
                {
                    yield return attributes.First().Description;
                }
            }
        }

        /// <summary>
        /// Null or empty input returns string.Empty rather than null, while a parsed number still
        /// goes through GetRiskLevelString and can give null.
        /// </summary>
        internal static string GetRiskLevelFromNumString(string level)
        {
            string description = string.Empty;

            if (!string.IsNullOrEmpty(level))
            {
                // int.Parse throws on text that is not an integer, and a number outside the enum
                // becomes a Levels value with no named field, which gives a null description.
                description = GetRiskLevelString((Levels)int.Parse(level));
            }

            return description;
        }

        internal static string GetRiskLevelString(Enum val)
        {
            // The is-pattern match is false when the value has no named member or the attribute
            // lookup is not a DescriptionAttribute array; a member without a Description gives an
            // empty array, so FirstOrDefault yields null then.
            if (val.GetType().GetField(val.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attributes)
            {
                return attributes.FirstOrDefault()?.Description;
            }
            // Reached when the value has no matching field, so callers receive null rather than an
            // exception.
            return null;
        }
    }
}
