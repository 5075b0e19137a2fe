using System;
using System.Collections.Generic;
using System.Globalization;
using Sydenor.Backend.Storage;
using PeldaRia.Utils.Units;
using Sydenor.Backend.User.Subscription;

namespace Sydenor.Backend.User
{
    /// <summary>
    /// The user's account as the API keeps it (Id is the API's user id).
    /// </summary>
    public class UserData : BaseData
    {
        public string Username;
        /// <summary>
        /// The day of birth, "yyyy-MM-dd".
        /// </summary>
        public string BirthDate;
        public UserGender Gender;
        /// <summary>
        /// In kilograms.
        /// </summary>
        public float Weight;
        /// <summary>
        /// In centimetres.
        /// </summary>
        public float Height;
        /// <summary>
        /// Functional threshold power, in watts.
        /// </summary>
        public int Ftp;
        /// <summary>
        /// The rider's colours, "#RRGGBB".
        /// </summary>
        public string SkinColor;
        public string JerseyColor;
        public string Email;
        public string AvatarUrl;
        /// <summary>
        /// The country's English name.
        /// </summary>
        public string Country;
        public bool AccountSet;
        public int JerseyId;
        public UserSubscriptionData Subscription = new UserSubscriptionData();
        public UnitSystem UnitSystem;

        /// <summary>
        /// The lower limits of the user's training zones of the attribute, the first 0: power from the
        /// FTP (seven zones), heart rate from the maximum heart rate 220 - age (five zones); null
        /// without an FTP or a day of birth, and for the other attributes.
        /// </summary>
        public List<double> GetZonesForAttribute(SydenorAttribute attribute)
        {
            if (attribute == SydenorAttribute.Power && Ftp > 0)
                return new List<double> { 0, 0.55, 0.75, 0.9, 1.05, 1.2, 1.5 }.ConvertAll(part => part * Ftp);
            if (attribute == SydenorAttribute.HeartRate
                && DateTime.TryParseExact(BirthDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var birth))
                return new List<double> { 0, 0.6, 0.7, 0.8, 0.9 }.ConvertAll(part => part * (220 - (DateTime.Today.Year - birth.Year)));
            return null;
        }

        /// <summary>
        /// The FTP a user can enter, in watts.
        /// </summary>
        public static class MmdFtp
        {
            public const int Min = 50;
            public const int Max = 600;
        }

        /// <summary>
        /// The weight a user can enter, in the unit of the unit system.
        /// </summary>
        public static class MmdWeight
        {
            private const double MinKilograms = 30;
            private const double MaxKilograms = 200;

            public static double GetMin(UnitSystem unitSystem) => InUnits(MinKilograms, unitSystem);

            public static double GetMax(UnitSystem unitSystem) => InUnits(MaxKilograms, unitSystem);

            private static double InUnits(double kilograms, UnitSystem unitSystem) =>
                unitSystem == UnitSystem.English ? UnitConverter.ConvertMass(kilograms, Unit.Kilogram, Unit.Pound) : kilograms;
        }
    }
}
