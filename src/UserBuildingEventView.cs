/*
 * Places a popup over a building or partition in the 3D scene and keeps it there. The target's
 * world position is projected to the screen by the 3D camera, then back into world space by the 2D
 * camera. This happens once when a target is set and again every frame in Update. SetCamera has to
 * run first, since both projections use its cameras.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserBuildingEventView : MonoBehaviour {
	UserBuildingView m_targetBuilding;
	UserPartitionView m_targetPartition;

	Vector3 m_targetPos;
	
	[SerializeField] Camera m_cam;
	[SerializeField] Camera m_cam2d;

	[SerializeField] UILabel m_infoTitleLabel;
	[SerializeField] UILabel m_timerLabel;
	[SerializeField] CasinoUI2DSprite m_titileIconSprite;
	[SerializeField] Sprite m_wideningSprite;
	
	[SerializeField] List<Sprite> m_buildingSprites = new List<Sprite>();

	[SerializeField] Transform m_root;
	[SerializeField] Transform m_rootBuildingPos;
	[SerializeField] Transform m_rootPartitionPos;


	// setter
	public void SetCamera(Camera cam, Camera cam2d){
		m_infoTitleLabel.text = string.Empty;
		m_timerLabel.text = string.Empty;

		m_cam = cam;
		m_cam2d = cam2d;
	}

	public void SetTimer(string timer){
		m_timerLabel.text = timer;
	}



	public void SetEventInfo(UserBuilding userBuilding, UserBuildingView userBuildingView){
		m_root.localPosition = m_rootBuildingPos.localPosition;

		m_infoTitleLabel.text = Util.GetString("BUILDING_INFO_CATEGORY");

		Building building = Singleton<ServerDataManager>.I.GetBuilding(userBuilding.buildingId);
		// The sprite list is indexed by category minus one, so category 1 uses the first sprite.
		m_titileIconSprite.sprite2D = m_buildingSprites[(int)building.category-1];
		m_titileIconSprite.MakePixelPerfect();
		
		m_targetBuilding = userBuildingView;
		
		UpdatePopupPosition(m_targetBuilding.transform.position);
	}

	public void SetEventInfo(Partition partition, UserPartitionView userPartitionView){
		m_root.localPosition = m_rootPartitionPos.localPosition;
		
		// For partitions the timer label carries the widening text, and the title keeps whatever
		// text it last held.
		m_timerLabel.text = Util.GetString("WIDENING");
		m_titileIconSprite.sprite2D = m_wideningSprite;
		m_titileIconSprite.MakePixelPerfect();
		
		m_targetPartition = userPartitionView;

		UpdatePopupPosition(m_targetPartition.transform.position);
	}

	void UpdatePopupPosition(Vector3 pos)
	{
		Vector3 pos1 = m_cam.WorldToScreenPoint(pos);
		// Zeroing z keeps only the screen x and y, so the 3D depth is dropped before unprojecting
		// through the 2D camera.
		pos1.z = 0;
		
		transform.position = m_cam2d.ScreenToWorldPoint(pos1);
	}

	void Update(){
		if(m_targetPartition != null){
			UpdatePopupPosition(m_targetPartition.transform.position);
		}

		// Neither target is cleared in this class, so if both are set the building's position is
		// applied last and wins.
		if(m_targetBuilding != null){
			UpdatePopupPosition(m_targetBuilding.transform.position);
		}
	}
}
