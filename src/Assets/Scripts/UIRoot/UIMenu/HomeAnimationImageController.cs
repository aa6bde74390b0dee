/*
 * Moves an image left by speed each frame and wraps it from the left edge back to the right edge.
 */
using UnityEngine;

namespace Main.Game
{
	public class HomeAnimationImageController : MonoBehaviour {

		public float speed;
		
		private float edgeX;
		private readonly float margin = 100f;
		
		private void Start () {
			// The edge is half the canvas width, plus the image width, plus the margin.
			edgeX = 0.5f * CanvasHelper.Size.x + (transform as RectTransform).sizeDelta.x + margin;
		}
	
		private void Update ()
		{
			if (transform.localPosition.x < -edgeX)
			{
				var pos = transform.localPosition;
				pos.x = edgeX;
				transform.localPosition = pos;
			}
			
			transform.localPosition += Vector3.left * speed;
		}
	}
}
