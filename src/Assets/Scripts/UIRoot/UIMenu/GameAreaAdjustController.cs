/*
 * Multiplies the object's local scale once, at Start, by the scale set in the inspector.
 */
using UnityEngine;

namespace Main.Game
{
	public class GameAreaAdjustController : MonoBehaviour {

		public float scale;

		private void Start()
		{
			this.transform.localScale *= scale;
		}
	}
}
