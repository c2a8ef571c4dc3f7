/*
 * Converts between repository length units and Navisworks Units by mapping the repository unit
 * onto a Navisworks unit and asking UnitConversion for the factor.
 */
using Autodesk.Navisworks.Api;
using PluginResources.viewModels;

namespace _alsaTorPlugin.Utils
{
    class UnitsHelper
    {
        public static double GetRepoToNavisScalingFactor(Units target, repoInterface.Units current)
        {
            Units sourceUnits = target;
            double conversionFactor = 1;

            switch (current)
            {
                case repoInterface.Units.METRE:
                    sourceUnits = Units.Meters;
                    break;
                case repoInterface.Units.MILLIMETRE:
                    sourceUnits = Units.Millimeters;
                    break;
                case repoInterface.Units.CENTIMETRE:
                    sourceUnits = Units.Centimeters;
                    break;
                case repoInterface.Units.FEET:
                    sourceUnits = Units.Feet;
                    break;
                case repoInterface.Units.DECIMETRE:
                    // Decimetres go through centimetres times 10, so converting to metres gives
                    // 0.01 × 10 = 0.1.
                    sourceUnits = Units.Centimeters;
                    conversionFactor = 10;
                    break;
                // Any other repository unit leaves sourceUnits equal to target, which gives a
                // factor of 1.
                default:
                    break;
            }

            return UnitConversion.ScaleFactor(sourceUnits, target) * conversionFactor;
        }

        public static double GetNavisToRepoScalingFactor(Units current, repoInterface.Units target)
        {
            // Takes the reciprocal of the repository-to-Navisworks factor, so 0.1 for decimetres
            // to metres becomes 10.
            return 1 / GetRepoToNavisScalingFactor(current, target);
        }
    }
}
