using UnityEngine;

namespace DigitalRuby.LightningBolt
{
	/// <summary>
	/// Animation mode for lightning
	/// </summary>
	public enum LightningBoltAnimationMode
	{
		/// <summary>
		/// No animation, lightning is static
		/// </summary>
		None,

		/// <summary>
		/// Lightning is animated randomly
		/// </summary>
		Random,

		/// <summary>
		/// Lightning is animated as a loop
		/// </summary>
		Loop,

		/// <summary>
		/// Lightning goes repeatedly from start to end and vice versa. This isn't a true ping pong, it just animates faster
		/// and smoother in this mode. Ideal for jitter effects.
		/// </summary>
		PingPong
	}

}
