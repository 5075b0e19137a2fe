namespace Sydenor.Backend.Activity
{
    /// <summary>
    /// Activity data with the user's weight added.
    /// </summary>
    public class ActivityApiData : ActivityData
    {
        public float UserWeight;
    }
}
