namespace PeldaRia.Video
{
	/// <summary>
	/// One synchronisation point: a route distance and the video time shown at that distance.
	/// </summary>
	public class VideoPoint
	{
		public float Distance { get; set; }
		/// <summary>
		/// Time (in secs)
		/// </summary>
		public float Time { get; set; }
	}
}
