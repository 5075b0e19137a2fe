/*
 * Supplies rider, clothing, accessory and bicycle models from Unity Resources paths. The
 * Get...Prefab methods load a fixed prefab directly, while the other getters only return a path
 * chosen by the male flag; a caller turns such a path into a model with GetResourceModel. Several
 * getters return the same path for both flag values, and two return null for one of them, which
 * GetResourceModel passes through as a null model.
 */
using UnityEngine;

namespace PeldaRia.AR
{
    public static class ARModelLoader
    {
        /// <summary>
        /// A null path returns null without calling Resources.Load; otherwise Resources.Load itself
        /// returns null when no GameObject exists at the path.
        /// </summary>
        public static GameObject GetResourceModel(string sourcePath)
        {
            if (sourcePath == null)
            {
                return null;
            }

            return Resources.Load<GameObject>(sourcePath);
        }

        #region Bikers

        /// <summary>
        /// Paths are relative to a Resources folder and carry no file extension, as Resources.Load
        /// expects.
        /// </summary>
        private const string BikerMale = "Models/Biker/MaleSkeleton";

        private const string BikerTrainingMale = "Models/Biker/MaleSkeletonTraining";

        private const string BikerFemale = "Models/Biker/SydenorNewModelFemale_v2";

        private const string BikerTrainingFemale = "Models/Biker/SydenorNewTrainingModelFemale_v2";

        private const string RunnerMale = "Models/Runner/SydenorNewModelMale_v3";

        private const string RunnerTrainingMale = "Models/Runner/SydenorNewTrainingModelMale_v3";

        private const string RunnerFemale = "Models/Runner/SydenorNewModelFemale_v2";

        private const string RunnerTrainingFemale = "Models/Runner/SydenorNewTrainingModelFemale_v2";
        /// <summary>
        /// Has no male or female variant; GetBikerFakeShadowPrefab loads it regardless of rider
        /// type.
        /// </summary>
        private const string BikerTrainingFakeShadow = "Models/Biker/FakeRiderShadow";

        /// <summary>
        /// Each call goes through Resources.Load; this class caches nothing.
        /// </summary>
        public static GameObject GetBikerMalePrefab()
        {
            return Resources.Load<GameObject>(BikerMale);
        }

        public static GameObject GetBikerMaleTrainingPrefab()
        {
            return Resources.Load<GameObject>(BikerTrainingMale);
        }

        public static GameObject GetBikerFakeShadowPrefab()
        {
            return Resources.Load<GameObject>(BikerTrainingFakeShadow);
        }

        public static GameObject GetBikerFemalePrefab()
        {
            return Resources.Load<GameObject>(BikerFemale);
        }

        public static GameObject GetBikerFemaleTrainingPrefab()
        {
            return Resources.Load<GameObject>(BikerTrainingFemale);
        }

        public static GameObject GetRunnerMalePrefab()
        {
            return Resources.Load<GameObject>(RunnerMale);
        }

        public static GameObject GetRunnerMaleTrainingPrefab()
        {
            return Resources.Load<GameObject>(RunnerTrainingMale);
        }

        public static GameObject GetRunnerFemalePrefab()
        {
            return Resources.Load<GameObject>(RunnerFemale);
        }

        public static GameObject GetRunnerFemaleTrainingPrefab()
        {
            return Resources.Load<GameObject>(RunnerTrainingFemale);
        }
        #endregion

        #region Accessories

        /// <summary>
        /// Accessory paths are never loaded here; only the string getters below return them.
        /// </summary>
        private const string DefaultHelmet = "Models/Helmets/Helmet";
        private const string DefaultBoots = "Models/Boots/Boots";
        private const string DefaultBootsRunning = "Models/Boots/boots_running_default";
        private const string DefaultGlasses = "Models/Glasses/Glasses";
        private const string DefaultBody = "Models/Body/Male/Body";
        private const string DefaultJersey = "Models/Jersey/Jersey";
        private const string DefaultBibs = "Models/Bibs/Bibs";
        private const string DefaultWatch = "Models/Watch/watch";
        private const string DefaultGloves = "Models/Gloves/Glove";
        private const string DefaultSocks = "Models/Socks/Socks";
        private const string DefaultHair = "Models/Hair/Hair";
        private const string DefaultWheels = "Models/Wheels/Sydenor_Wheel_def";
        private const string DefaultBootsRunningFemale = "Models/Boots/boots_running_female";
        private const string DefaultJerseyFemale = "Models/Jersey/Jersey_Female";
        private const string DefaultHairFemale = "Models/Hair/Hair_Female";
        #endregion

        #region Bicycles
        /// <summary>
        /// Bicycle and helmet paths whose male and female variants are chosen by the getters below.
        /// </summary>
        private const string DefaultBike = "Models/Bikes/Giant_TCR_NoW";
        private const string DefaultTTBike = "Models/Bikes/bike_sydenor_male_TT";
        private const string DefaultTTHelmet = "Models/Helmets/Male_Helmet_Aerohead/Male_Aerohead";
        private const string DefaultTTHelmetFemale = "Models/Helmets/Female_Helmet_Aerohead/female_aerohead_NoTexture";
        private const string DefaultHelmetFemale = "Models/Helmets/Default/default_helmet_female";
        private const string DefaultBootsFemale = "Models/Boots/default_boots_female";
        private const string DefaultGlassesFemale = "Models/Glasses/Default/default_glasses_female";
        private const string DefaultBikeFemale = "Models/Bikes/GIANT_Liv_Langma";
        private const string DefaultTTBikeFemale = "Models/Bikes/bike_sydenor_female_TT";
        #endregion
        private const string DefaultBodyFemale = "Models/Body/Female/Body";
        private const string DefaultRunnerJerseyFemale = "Models/Jersey/Runner/FemaleRunner";
        private const string DefaultRunnerBodyFemale = "Models/Body/Female runner/Body";
        private const string DefaultRunnerHairFemale = "Models/Hair/Runner_Hair_Female";
        private const string DefaultRunnerJerseyMale = "Models/Jersey/Runner/Male";
        private const string DefaultRunnerBodyMale = "Models/Body/Male runner/Body";
        private const string DefaultRunnerHairMale = null; // Male version is absent.

        /// <summary>
        /// A male value of true selects the first path and false the second; the result is a path
        /// for GetResourceModel, not a loaded object.
        /// </summary>
        public static string GetDefaultBike(bool male)
        {
            return male ? DefaultBike : DefaultBikeFemale;
        }

        /// <summary>
        /// Returns null when male is false, so GetResourceModel yields no default wheel model for
        /// that case.
        /// </summary>
        public static string GetDefaultWheels(bool male)
        {
            return male ? DefaultWheels : null;
        }

        public static string GetTimeTrialBike(bool male)
        {
            return male ? DefaultTTBike : DefaultTTBikeFemale;
        }

        public static string GetDefaultHelmet(bool male)
        {
            return male ? DefaultHelmet : DefaultHelmetFemale;
        }

        public static string GetTimeTrialHelmet(bool male)
        {
            return male ? DefaultTTHelmet : DefaultTTHelmetFemale;
        }

        public static string GetGlasses(bool male)
        {
            return male ? DefaultGlasses : DefaultGlassesFemale;
        }

        public static string GetBootsCycling(bool male)
        {
            return male ? DefaultBoots : DefaultBootsFemale;
        }

        public static string GetBootsRunning(bool male)
        {
            return male ? DefaultBootsRunning : DefaultBootsRunningFemale;
        }

        public static string GetDefaultBody(bool male)
        {
            return male ? DefaultBody : DefaultBodyFemale;
        }

        /// <summary>
        /// Both branches return the same path, as in GetDefaultSocks, GetDefaultGloves and
        /// GetDefaultWatch, so the flag does not change the result.
        /// </summary>
        public static string GetDefaultBibs(bool male)
        {
            return male ? DefaultBibs : DefaultBibs;
        }

        public static string GetDefaultSocks(bool male)
        {
            return male ? DefaultSocks : DefaultSocks;
        }

        public static string GetDefaultGloves(bool male)
        {
            return male ? DefaultGloves : DefaultGloves;
        }

        public static string GetDefaultHair(bool male)
        {
            return male ? DefaultHair : DefaultHairFemale;
        }

        public static string GetDefaultWatch(bool male)
        {
            return male ? DefaultWatch : DefaultWatch;
        }

        public static string GetDefaultJersey(bool male)
        {
            return male ? DefaultJersey : DefaultJerseyFemale;
        }

        /// <summary>
        /// Running jersey, body and hair come from their own path group, separate from the cycling
        /// defaults.
        /// </summary>
        public static string GetDefaultJerseyRunning(bool male)
        {
            return male ? DefaultRunnerJerseyMale : DefaultRunnerJerseyFemale;
        }

        public static string GetDefaultBodyRunning(bool male)
        {
            return male ? DefaultRunnerBodyMale : DefaultRunnerBodyFemale;
        }

        /// <summary>
        /// Returns null when male is true, because DefaultRunnerHairMale is null; GetResourceModel
        /// then yields null as well.
        /// </summary>
        public static string GetDefaultHairRunning(bool male)
        {
            return male ? DefaultRunnerHairMale : DefaultRunnerHairFemale;
        }
    }
}
