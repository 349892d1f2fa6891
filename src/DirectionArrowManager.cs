/*
 * Each frame, places a UI arrow around the player's microbes in the joystick direction. When the
 * hero has a target, it also shows a second arrow that points toward that target. It averages the
 * microbes' model positions into a centroid and stores it in JoystickManager.PlayerCenterPoint.
 * The group radius is the largest transform distance from that centroid plus that microbe's size.
 * World points reach the UI through screen space between the main and UI cameras, and with no
 * microbes both arrows are hidden.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class DirectionArrowManager : MonoBehaviour
{
		[SerializeField]
		UISprite _directionArrow;
		[SerializeField]
		GameObject _questDirectionArrowRoot;
		[SerializeField]
		GameObject _questDirectionArrow;

		List <MicrobeBehaviour> _playerMicrobes;

		/// <summary>
		/// Static buffer that is cleared and refilled each frame with the microbes' positions.
		/// </summary>
		private static List <Vector3> _bufferArray = new List<Vector3> ();

		void Start ()
		{
				_playerMicrobes = GameObjectFactory.Instance.PlayerMicrobes;
				_directionArrow.enabled = false;
				NGUITools.SetActive (_questDirectionArrow, false);
		}

		void Update ()
		{
				if (_playerMicrobes.Count > 0) {
						SetVisibility (JoystickManager.Direction != Vector3.zero);

						_bufferArray.Clear ();
						for (int i = 0; i < _playerMicrobes.Count; i++) {
								_bufferArray.Add (_playerMicrobes [i].Model.Position3d);
						}
						JoystickManager.PlayerCenterPoint = this.CalculateCentroid (_bufferArray);


						float maxDist = 0;
						for (int i = 0; i < _playerMicrobes.Count; i++) {
								// Adding Size pushes the radius past the microbe's edge; for
								// example, distance 3 plus size 2 gives 5.
								var distance = Vector3.Distance (_playerMicrobes [i].gameObject.transform.position, JoystickManager.PlayerCenterPoint) + _playerMicrobes [i].Model.Size;
								if (distance > maxDist) {
										maxDist = distance;
								}
						}

						Vector2 yOne = new Vector2 (0, 1);


						// The arrow sits 1.3 times the group radius from the centroid along
						// Direction; for example, radius 10 puts it 13 units out.
						var coord = (Vector2)(JoystickManager.PlayerCenterPoint + JoystickManager.Direction * maxDist * 1.3f);
                Vector2 coord2 = (Vector2)MainUICamera.Instance.Camera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(coord));
                
						// Vector2.Angle is unsigned (0 to 180), so rightward directions are
						// negated: direction (1,0) gives 90, then -90, which rotates the arrow
						// from up to right.
						float angle = Vector2.Angle (yOne, JoystickManager.Direction);
						if (JoystickManager.Direction.x > 0) {
								angle *= -1;
						}
						_directionArrow.transform.eulerAngles = new Vector3 (0, 0, angle);
						_directionArrow.transform.position = coord2;

						if (!string.IsNullOrEmpty (Hero.Instance.targetId) && Hero.Instance.targetCoord != Vector2.zero) {
                Vector2 heroCoords = (Vector2)MainUICamera.Instance.Camera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(JoystickManager.PlayerCenterPoint));
								_questDirectionArrow.transform.localPosition = new Vector3 (0, maxDist + 30, 0);

								Vector2 targetDirection = Hero.Instance.targetCoord - (Vector2)JoystickManager.PlayerCenterPoint;

								angle = Vector2.Angle (yOne, targetDirection);
								if (targetDirection.x > 0) {
										angle *= -1;
								}
								_questDirectionArrowRoot.transform.position = new Vector3 (heroCoords.x, heroCoords.y, 0);
								_questDirectionArrowRoot.transform.eulerAngles = new Vector3 (0, 0, angle);
								NGUITools.SetActive (_questDirectionArrow, true);
						} else {
								NGUITools.SetActive (_questDirectionArrow, false);
						}
				} else {
						_directionArrow.enabled = false;
						NGUITools.SetActive (_questDirectionArrow, false);
				}
		}

		Vector2 GetRealCoord (Vector3 r)
		{
				return (Vector2)MainUICamera.Instance.Camera.WorldToScreenPoint (r);
		}

		Vector3 CalculateCentroid (List <Vector3> centerPoints)
		{
				var centroid = new Vector3 (0, 0, 0);
				var numPoints = centerPoints.Count;
				foreach (var point in centerPoints) {
						centroid += point;
				}
				// Update calls this only when there is at least one microbe, so numPoints is never
				// zero here.
				centroid /= numPoints;
				return centroid;
		}

		void SetVisibility (bool v)
		{
				if (v && !_directionArrow.enabled) {
						_directionArrow.enabled = true;
				} else if (!v && _directionArrow.enabled) {
						_directionArrow.enabled = false;
				}
		}
}
