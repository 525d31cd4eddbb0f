/*
 * Icon dragged across the map to apply an action to field buildings. Each drag frame it projects
 * its position to the screen, asks the world input for a FieldBuilding there and calls
 * performActionOnField if the field qualifies. When a qualifying field is still highlighted, it is
 * deselected and the parent widget soft-hidden; from then on the action may hit unselected fields
 * and the camera pans toward the screen edges. Ending the touch turns click interception off and,
 * if the widget was soft-hidden, clears the active building.
 */
using Sources.Builder;
using Sources.Builder.Fields.Rendering;
using Sources.World.Map.Viewer;
using System;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.DraggableScrollView
{
	public abstract class FieldDraggableIcon : ProductDraggableIcon
	{
		protected abstract bool isFieldSuitableForAction(FieldBuilding building);

		protected abstract void performActionOnField(FieldBuilding building);

		[NonSerialized]
		protected WorldRenderer worldRenderer;

		private bool hideGuiOnDragEnd = false;

		/// <summary>
		/// Static and shared by every instance; called with true when a confirmed drag starts and
		/// false when it ends.
		/// </summary>
		public static CallbackSuccess hookDragStart = null;

		private bool allowActionOnNotSelectedField = false;

		private bool allowCameraMovement = false;

		private bool disableActions = false;

		public AudioClip soundOnAction;

		protected BuildingUI parentUi;

		protected FieldDraggableIcon()
		{
		}

		protected override void Start()
		{
			base.Start();
			parentUi = GetComponentInParent<BuildingUI>();
		}

		private FieldBuilding getFieldBuildingUnderTouch()
		{
			Camera myCamera = getMyCamera();
			if (myCamera != null)
			{
				Vector3 position = mTrans.position;
				Vector3 vector = myCamera.WorldToScreenPoint(position);
				vector.z = 0f;
				return worldRenderer.input.getObjectAtCoordinates<FieldBuilding>(vector, 1024);
			}
			return null;
		}

		protected override void onConfirmedDragStarted()
		{
			if (hookDragStart != null)
			{
				hookDragStart(true);
			}
		}

		protected override void onConfirmedDragFinished()
		{
			if (hookDragStart != null)
			{
				hookDragStart(false);
			}
		}

		private bool canStartActionOnField(FieldBuilding building)
		{
			// Needs a highlighted field until a highlighted one has been used in this drag, is
			// blocked after a cancel, and always requires the subclass check.
			return (allowActionOnNotSelectedField || building.isHighlighted) && (!disableActions && isFieldSuitableForAction(building));
		}

		protected override void onDragDetected()
		{
			parentUi.parentPanel.setClickInterseptionEnabled(true);
		}

		protected override void onDragBegan()
		{
			// Reset at each drag start so a cancel or unlock from a previous drag does not carry
			// over.
			disableActions = false;
			allowActionOnNotSelectedField = false;
		}

		private void moveWorldCamera()
		{
			Vector2 vector = getRelativeScreenPoint();
			// Dead zone, then clamp: components under 0.3 from centre become 0, the rest are
			// capped at ±0.5 and doubled, so (0.45, -0.1) pans by (0.9, 0).
			if (Mathf.Abs(vector.x) < 0.3f)
			{
				vector.x = 0f;
			}
			if (Mathf.Abs(vector.y) < 0.3f)
			{
				vector.y = 0f;
			}
			if (vector.x > 0.5f)
			{
				vector.x = 0.5f;
			}
			if (vector.x < -0.5f)
			{
				vector.x = -0.5f;
			}
			if (vector.y > 0.5f)
			{
				vector.y = 0.5f;
			}
			if (vector.y < -0.5f)
			{
				vector.y = -0.5f;
			}
			Vector2 b = vector * 2f;
			worldRenderer.input.moveCameraInDirection(b);
		}

		protected override void cancelDragAndDestroy()
		{
			disableActions = true;
			base.cancelDragAndDestroy();
		}

		protected override void onDragEveryFrame()
		{
			FieldBuilding fieldBuildingUnderTouch = getFieldBuildingUnderTouch();
			if (fieldBuildingUnderTouch != null)
			{
				if (canStartActionOnField(fieldBuildingUnderTouch))
				{
					if (fieldBuildingUnderTouch.isHighlighted)
					{
						fieldBuildingUnderTouch.setBuildingSelection(false);
						hideGuiOnDragEnd = true;
						parentUi.softHide();
						allowActionOnNotSelectedField = true;
						allowCameraMovement = true;
					}
					if (!disableActions)
					{
						performActionOnField(fieldBuildingUnderTouch);
						if (soundOnAction != null)
						{
							SoundManager.playEffect(soundOnAction);
						}
					}
				}
			}
			if (allowCameraMovement)
			{
				moveWorldCamera();
			}
		}

		protected override void onTouchFinished()
		{
			parentUi.parentPanel.setClickInterseptionEnabled(false);
			if (hideGuiOnDragEnd)
			{
				worldRenderer.setActiveBuilding(null, BuildingUIType.None);
			}
		}

		protected override void onTouchBegan()
		{
			parentUi.parentPanel.setClickInterseptionEnabled(true);
		}
	}
}
