/*
 * Shows a floating name-and-grade label for a bus, a building or any object, and follows it on
 * screen. Each Active variant stores the target, fills the text and snaps into place before
 * showing itself. Update then re-projects through m_cam every frame and calls Deactive once the
 * target is gone. SetCamera must come before any Active call because UpdatePosition uses m_cam.
 */
using UnityEngine;

public class UserBuildingInfoView : MonoBehaviour {

	GameObject m_target;
	Camera m_cam;
	
	[SerializeField] exSpriteFont m_grade;
	[SerializeField] exSpriteFont m_buildingName;
	bool m_isActive;
	[SerializeField] GameObject m_buildingExperience;
	[SerializeField] BarView m_barView;
	[SerializeField] SpriteRenderer m_posIcon;
	[SerializeField] float          m_posTypeOffset;


	public void SetCamera(Camera cam){
		m_cam = cam;
		m_grade.renderCamera = cam;
		m_buildingName.renderCamera = cam;
	}

	public void Active(UserBus userBus, GameObject targetObject){
		if(m_isActive){
			return;
		}

		m_target = targetObject;

		Bus bus = Singleton<CasinoApp>.I.GetBus(userBus.busId);
		m_buildingName.text = bus.name;
		m_grade.text = string.Format(Util.GetString("GRADE"), userBus.level);
		
		m_posIcon.gameObject.SetActive(false);
		UpdatePosition();

		gameObject.SetActive(true);
	}

	public void ActiveGameObject(GameObject target){
		if(m_isActive){
			return;
		}
		// The labels keep whatever text the previous call set; only the target changes.
		m_target = target.gameObject;
		
		UpdatePosition();
		
		gameObject.SetActive(true);
	}

	public void Active(UserBuildingView target){
		if(m_isActive){
			return;
		}


		m_target = target.gameObject;

		Building building = Singleton<ServerDataManager>.I.GetBuilding(target.buildingId);
		m_buildingName.text = building.name;

		m_grade.text = string.Format(Util.GetString("GRADE"), target.userBuilding.level);

		// Puts the position icon left of the name, at half the estimated text width plus an
		// offset: 6 characters at font size 20, scale 1 and offset 10 give x = -(60 + 10) = -70.
		m_posIcon.transform.localPosition = new Vector3(-(m_buildingName.text.Length * m_buildingName.fontInfo.size * m_buildingName.scale.x / 2f + m_posTypeOffset)
		                                 , m_posIcon.transform.localPosition.y, m_posIcon.transform.localPosition.z);
		m_buildingExperience.SetActive(false);
		m_posIcon.sprite = building.LoadPositionSprite();
		m_posIcon.gameObject.SetActive(true);

		UpdatePosition();
		
		gameObject.SetActive(true);
	}
	
	public void Deactive(){
		m_target = null;
		gameObject.SetActive(false);
		m_isActive = false;
	}

	void UpdatePosition(){
		Vector3 pos = m_cam.WorldToScreenPoint(m_target.transform.position);
		// Only x is multiplied by the scene scale; both axes are shifted by half the offscreen
		// size so the screen origin maps to the centre.
		transform.localPosition = new Vector3(pos.x * SceneTexture.GetScaleX() - SceneTexture.GetOffScreenSizeX() * 0.5f,
		                             pos.y - SceneTexture.GetOffScreenSizeY() * 0.5f,
		                             0f);
	}

	void Update(){
		// Unity's overloaded null check also catches a destroyed target, so the label hides
		// itself.
		if(m_target == null){
			Deactive();
			return;
		}

		UpdatePosition();
	}
}
