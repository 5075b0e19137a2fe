using System.Globalization;
using PeldaRia.Utils.Units;

namespace Sydenor.Utils
{
    /// <summary>
    /// Values as the UI shows them, in the user's unit system.
    /// </summary>
    public static class Units
    {
        private const double MetersPerMile = 1609.344;
        private const double MetersPerFoot = 0.3048;
        private const double MetersPerInch = 0.0254;

        /// <summary>
        /// Kilometres or miles with one decimal, e.g. 25580 m gives "25.6 km".
        /// </summary>
        public static string FormatDistance(double meters, UnitSystem unitSystem) =>
            unitSystem == UnitSystem.English
                ? (meters / MetersPerMile).ToString("0.0", CultureInfo.InvariantCulture) + " mi"
                : (meters / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km";

        /// <summary>
        /// Whole metres or feet, e.g. "213 m".
        /// </summary>
        public static string FormatClimb(double meters, UnitSystem unitSystem) =>
            unitSystem == UnitSystem.English
                ? (meters / MetersPerFoot).ToString("0", CultureInfo.InvariantCulture) + " ft"
                : meters.ToString("0", CultureInfo.InvariantCulture) + " m";

        /// <summary>
        /// The value and the unit apart: metres or feet below a kilometre or 1000 feet, otherwise
        /// kilometres or miles with one decimal, e.g. ["850", "m"] or ["12.6", "km"].
        /// </summary>
        public static string[] FormatDistanceParts(double meters, UnitSystem unitSystem) =>
            (System.Math.Abs(unitSystem == UnitSystem.English ? meters / MetersPerFoot : meters) < 1000
                ? FormatClimb(meters, unitSystem)
                : FormatDistance(meters, unitSystem)).Split(' ');

        /// <summary>
        /// FormatClimb's value and unit apart, e.g. ["213", "m"].
        /// </summary>
        public static string[] FormatClimbParts(double meters, UnitSystem unitSystem) => FormatClimb(meters, unitSystem).Split(' ');

        /// <summary>
        /// Whole watts without the unit.
        /// </summary>
        public static string FormatPowerValue(double watts) => watts.ToString("0", CultureInfo.InvariantCulture);

        /// <summary>
        /// Whole beats a minute without the unit.
        /// </summary>
        public static string FormatHeartRateValue(double bpm) => bpm.ToString("0", CultureInfo.InvariantCulture);

        /// <summary>
        /// Kilograms or pounds with at most one decimal, e.g. "72.5 kg" or "160 lb".
        /// </summary>
        public static string FormatWeight(double kilograms, UnitSystem unitSystem) =>
            unitSystem == UnitSystem.English
                ? UnitConverter.ConvertMass(kilograms, Unit.Kilogram, Unit.Pound).ToString("0.#", CultureInfo.InvariantCulture) + " lb"
                : kilograms.ToString("0.#", CultureInfo.InvariantCulture) + " kg";

        /// <summary>
        /// Metres with two decimals or feet and whole inches, e.g. "1.80 m" or "5' 11\"".
        /// </summary>
        public static string FormatHeight(double meters, UnitSystem unitSystem)
        {
            if (unitSystem != UnitSystem.English)
                return meters.ToString("0.00", CultureInfo.InvariantCulture) + " m";
            var inches = (int)System.Math.Round(meters / MetersPerInch);
            return $"{inches / 12}' {inches % 12}\"";
        }

        /// <summary>
        /// A speed in metres a second as km/h or mph with one decimal, without the unit, e.g. "35.6".
        /// </summary>
        public static string FormatSpeedValue(double metersPerSecond, UnitSystem unitSystem) =>
            (unitSystem == UnitSystem.English ? metersPerSecond * 3600 / MetersPerMile : metersPerSecond * 3.6).ToString("0.0", CultureInfo.InvariantCulture);
    }
}
