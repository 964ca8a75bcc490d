/*
 * Sizes an orthographic camera so that a fixed number of world units spans its height (Portrait)
 * or its width (Landscape), and exposes nine edge, corner and centre points of the visible area in
 * world space at z = 0. The size is computed in Awake, which also runs in the editor because of
 * ExecuteInEditMode. OnValidate keeps the unit count at 0.01 or more.
 */
using UnityEngine;

namespace ZALVITIX.GraphicNovel
{
	[ExecuteInEditMode()]
	[RequireComponent(typeof(Camera))]
	public class ViewportHelper : MonoBehaviour
	{
		public enum Constraint
		{
			Landscape,
			Portrait
		}
	
		[HeaderAttribute("Debug InEditor")]
		[SerializeField]		
		private bool _drawEditorGizmos = false;


		private Camera _camera;
		[SerializeField]
		private float _unitsSize = 1f;
		[SerializeField]
		private Constraint _constraint = Constraint.Portrait;


		/// <summary>
		/// Uses the camera's aspect (width over height), e.g. height 10 at aspect 0.5 gives width
		/// 5.
		/// </summary>
		public float Width { get { return Height * _camera.aspect; } }
		public float Height { get { return 2 * _camera.orthographicSize;} }

		public Vector3 BottomLeft { get { return new Vector3(LeftX, BottomY, 0); } }
		public Vector3 BottomCenter { get { return new Vector3(CameraX, BottomY, 0); } }
		public Vector3 BottomRight { get { return new Vector3(RightX, BottomY, 0); } }

		public Vector3 MiddleLeft { get { return new Vector3(LeftX, CameraY, 0); } }
		public Vector3 MiddleCenter { get { return new Vector3(CameraX, CameraY, 0); } }
		public Vector3 MiddleRight { get { return new Vector3(RightX, CameraY, 0); } }

		public Vector3 TopLeft { get { return new Vector3(LeftX, TopY, 0); } }
		public Vector3 TopCenter { get { return new Vector3(CameraX, TopY, 0); } }
		public Vector3 TopRight { get { return new Vector3(RightX, TopY, 0); } }


		private float CameraX { get { return _camera.transform.position.x; } }
		private float CameraY { get { return _camera.transform.position.y; } }

        private float LeftX { get { return CameraX - Width / 2; } }
        private float RightX { get { return CameraX + Width / 2; } }

        private float TopY { get { return CameraY + Height / 2; } }
        private float BottomY { get { return CameraY - Height / 2; } }


		private void Awake()
		{
			if (_camera == null)
			{
				_camera = GetComponent<Camera>();
			}
			
			ComputeResolution();
		}

		private void ComputeResolution()
		{
			if (_camera != null)
			{
				if (_constraint == Constraint.Landscape)
				{
					// Landscape fits _unitsSize across the width: aspect 2 with 10 units gives
					// size 2.5, so the height is 5 and the width is 10.
					_camera.orthographicSize = (1f/_camera.aspect) * _unitsSize / 2;
				}
				else
				{
					// Portrait fits _unitsSize across the height: 10 units gives size 5 and a
					// height of 10.
					_camera.orthographicSize = (_unitsSize) / 2;
				}
			}
		}
		
		private void OnValidate()
		{
			// Only clamps the value; the camera size is recomputed at the next Awake.
			if (_unitsSize <= 0.01f)
				_unitsSize = 0.01f;
		}
	}
}
