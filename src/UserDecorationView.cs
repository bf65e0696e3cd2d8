/*
 * Shows a single placed decoration. Init records the user decoration and its master data, then
 * SetModel loads the model under m_modelRoot through a callback. The loaded model stays hidden
 * until any recoloured texture is applied; setActive then shows it, adds an optional rider and
 * freezes its animators. On the next Update, resetAnim restarts them all at one shared random
 * point. Update also gives the model's first box collider the button name from SetDecorationName
 * once the model exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserDecorationView : BuildingViewAbstract 
{
	[SerializeField] GameObject m_modelRoot;
	
	Decoration m_decoration;
	UserDecoration m_userDecoration; // for buildingId
	GameObject m_model;
	UserDecorationMove m_move = null;
	/// <summary>
	/// When true, setParson attaches a character to a jet ski or balloon mount inside the model.
	/// </summary>
	private bool m_parson;
	GameObject m_chara;
	/// <summary>
	/// Set by setActive and cleared by resetAnim once the frozen animators have been restarted.
	/// </summary>
	private bool m_resetAnimWait;
	/// <summary>
	/// The prefab id whose UV key parameters are looked up when the animations restart.
	/// </summary>
	private int m_resetAnimModelId;

	private string m_decorationBtnName;
	private bool m_refreshBtnFlag;
	private Button m_button;

	public Decoration decoration {
		get {
			return m_decoration;
		}
	}

	public UserDecoration userDecoration {
		get {
			return m_userDecoration;
		}
	}

	public GameObject model {
		get {
			return m_model;
		}
	}

	
	// for Button script
	public override UserBuildingView userBuildingView {
		get {
			return null;
		}
	}	
	
	// for Button script
	public override UserDecorationView userDecorationView {
		get {
			return this;
		}
	}

	public override BuildingImageView.BuildingWidthKind buildingWidthKind {
		get { return BuildingImageView.BuildingWidthKind.Middle; }
	}
	
	public UserDecorationView() {
		m_kind = Kind.UserDecorationView;
	}
	
	public override void SetDirection(Direction direction, bool anime = false)
	{
		base.SetDirection(direction, anime);
		// Before the model exists only the base direction is applied; SetModel calls SetDirection
		// again after loading, which rotates the model then.
		if(m_model == null) return;
		
		float angle = 0;
		// Front, Left, Back and Right map to 0, 90, 180 and 270 degrees of local yaw; any other
		// value leaves 0.
		switch(direction) {
		case Direction.Front: angle = 0; break;
		case Direction.Left:  angle = 90; break;
		case Direction.Back:  angle = 180; break;
		case Direction.Right: angle = 270; break;
		}

		if(anime){
			iTween.RotateTo(m_modelRoot, iTween.Hash("y", angle, "time", 0.5, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
		}else{
			m_modelRoot.transform.localRotation = Quaternion.Euler(new Vector3(0, angle, 0));
		}
	}
	
	public void Init(UserDecoration userDecoration, Vector3 pos, bool parson){
		Init(userDecoration, parson);
		SetPos(pos);
	}
	
	public void Init(UserDecoration userDecoration, bool parson){
		m_userDecoration = userDecoration;
		// The decoration id is stored as the base class's building id.
		m_buildingId = userDecoration.decorationId;
		m_decoration = Singleton<CasinoApp>.I.GetDecoration(m_userDecoration.decorationId);
		
		m_parson = parson;
		
		SetDirection((Direction)userDecoration.direction);

		SetModel(userDecoration.decorationId, userDecoration.pos);
		ResetSelectEffect();
	}

	private bool setParson() {
		if(m_parson) {
			// Walks all descendants, inactive ones included, in hierarchy order and stops at the
			// first matching mount.
			Transform[] transformList = m_model.transform.GetComponentsInChildren<Transform>(true);
			foreach(Transform trans in transformList) {
				if(trans.name.Contains("JetSkiRoot")) {
					// A jet ski mount with no child ends the search without a character, even if a
					// balloon mount comes later.
					Transform charaTrans = trans.childCount > 0 ? trans.GetChild(0) : null;
					if(charaTrans != null){
						JetSkiCharaView.Instantiate(ref m_chara, 0, trans, charaTrans);
						return true;
					}else{
						break;
					}
					
				} else if(trans.name.Contains("BalloonRoot")){
					BalloonCharaView.Instantiate(ref m_chara, 0, trans);
					return true;
				}
			}
		}
		return false;
	}
	
	void addUVKeyAnimation(int modelId, UVKeyAnimationList uvAnimList, UVKeyAnimation uvAnim, float normalizeTime)
	{
		// Searches every list in the map for the first entry whose model id and object name match
		// this UVKeyAnimation. That match adds a UVKeyAnimationEntity started at normalizeTime and
		// disables the original component, so at most one entity is added per component.
		foreach (KeyValuePair<int, List<UVKeyAnimationList.UVKeyParam>> uvParamList in uvAnimList.map) {
			foreach(UVKeyAnimationList.UVKeyParam uvAnimationKeyParam in uvParamList.Value) {
				if(uvAnimationKeyParam.modelId == modelId && uvAnimationKeyParam.objName == uvAnim.gameObject.name) {
					UVKeyAnimationEntity uvAnimEntity = uvAnim.gameObject.AddComponent<UVKeyAnimationEntity>();
					uvAnimEntity.Init(uvAnimationKeyParam, normalizeTime);
					uvAnim.enabled = false;
					return;
				}
			}
		}
	}
	
	private void setUVKeyAnimation(int modelId, float normalizeTime)
	{
		// Under the ExternalResource config, UV animations are left untouched.
		if(Singleton<AssetBundleManager>.I.GetLocalConfig() != AssetBundleManager.LocalConfig.ExternalResource) {
			UVKeyAnimationList uvAnimList = Singleton<AssetBundleManager>.I.Get<UVKeyAnimationList>(AssetBundleLabel.DecorationModels__UVKeyAnimation, "UVKeyAnimationList.param");
			if (uvAnimList != null) {
				Dictionary<int, List<UVKeyAnimationList.UVKeyParam>> uvParamlistMap = uvAnimList.map;
                
				UVKeyAnimation[] uvAnims = m_model.GetComponentsInChildren<UVKeyAnimation>(true);
				foreach(UVKeyAnimation uvAnim in uvAnims) {
					addUVKeyAnimation(modelId, uvAnimList, uvAnim, normalizeTime);
				}
			}
		}
	}
	
	
	
	private void resetAnim()
	{
		// Waits until setActive has run and the model is actually active in the hierarchy before
		// driving its animators.
		if(m_resetAnimWait && m_model != null && m_model.activeSelf && m_model.activeInHierarchy) {
			Animator[] animators = m_model.GetComponentsInChildren<Animator>(true);
			// One random start point is shared by every animator and UV animation, so the parts of
			// one model stay in step while different instances start at different points.
			float normalizeTime = UnityEngine.Random.Range(0f, 1f);
			foreach(Animator animator in animators) {
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				animator.speed = 1; 
				// Restarts the current state of layer 0 at that point, at normal speed.
				animator.Play(info.nameHash, 0, normalizeTime);  
			}
			
			
			setUVKeyAnimation(m_resetAnimModelId, normalizeTime);
			m_resetAnimWait = false;
		}
	}
	
	private void setActive(int modelId)
	{
		m_model.SetActive(true);
        SetLoadingObjActive(false);
		setParson();
		
		Animator[] animators = m_model.GetComponentsInChildren<Animator>(true);
		foreach(Animator animator in animators) {
			// The animators stay frozen until resetAnim restarts them.
			animator.speed = 0; 
		}
		
		m_resetAnimWait = true;
		m_resetAnimModelId = modelId;
	}
	

	public GameObject SetModel(int decorationId, int decorationPos) {
		// Any previous model is destroyed before the replacement loads.
		if(m_model != null)	{
			Destroy(m_model);
			m_model = null;
		}
		
		SetLoadingObjActive(true);
		ModelParser modelParser = new ModelParser(decorationId);
		// Loads from the bundle label built from the prefab id, with a prefab name such as
		// 2400Prefab, parented under m_modelRoot at zero offset.
		Singleton<ResourceManager>.I.InstantiateGameObjectAsync(PartialAssetBundleLabel.DecorationModels__+modelParser.prefabId.ToString(), 
													   modelParser.prefabName,
													   delegate (GameObject instantiatedObject){
			
													        Util.RefreshShader(instantiatedObject);
			
															m_model = instantiatedObject;
															// Kept inactive so that it appears only through
															// setActive.
															m_model.SetActive(false);
															
															m_model.transform.localScale = Vector3.one;
                                                            m_model.transform.localEulerAngles = Vector3.zero;
															
                                                            // Prefab ids 300 and 2400 have every renderer's
                                                            // material forced to render queue 3000.
                                                            if(modelParser.prefabId == 300) {
                                                                Renderer[] renderers = m_model.GetComponentsInChildren<Renderer>(true);
                                                                foreach(Renderer renderer in renderers) {
                                                                    renderer.material.renderQueue = 3000;
                                                                }
                                                            }
															else if(modelParser.prefabId == 2400) {
																Renderer[] renderers = m_model.GetComponentsInChildren<Renderer>(true);
																foreach(Renderer renderer in renderers) {
																	renderer.material.renderQueue = 3000;
																}
															}

			
															// A final digit above 1 marks a recoloured variant.
															// The texture named by textureId is loaded from the
															// same bundle and swapped into every material whose
															// main texture is named after the prefab id, and the
															// model is shown only after that.
															if(modelParser.color > 1) {
																Singleton<ResourceManager>.I.LoadAsync<Texture>(PartialAssetBundleLabel.DecorationModels__+modelParser.prefabId.ToString(), 
																									   modelParser.textureId.ToString(),
																							  			delegate (Texture loadedtexture){
																												// If the texture is missing or the instance was
																												// destroyed in the meantime, the model is never
																												// shown.
																												if(loadedtexture == null || instantiatedObject == null) {
                                                                                                                    return;
																												}
																
																												Renderer[] renderers = m_model.GetComponentsInChildren<Renderer>(true);
																												foreach(Renderer renderer in renderers) {
																													if(renderer.material && renderer.material.mainTexture) {
																														if(renderer.material.mainTexture.name == modelParser.prefabId.ToString()) {
																															renderer.material.mainTexture = loadedtexture;
																														}
																													} 
																												}
																												
																												setActive(modelParser.prefabId);
																											},
																							   			delegate (NetworkErrorCode errorCode) {
																							   					// A failed texture load destroys the model and
																							   					// clears the loading flag.
																							   					if(m_model != null) {
																						            				Destroy(m_model);
																						            				m_model = null;
																						            			}
																						            			m_isLoadingObj = false;
																							   				},
		                                                                                            null);
															} 
															else {
																setActive(modelParser.prefabId);
															}
			
															// These run right after instantiation, even while a
															// texture load is still pending.
															AddBuildingTouchAniamator(m_model);

															SetDirection(m_direcion);
			
														},
			                                            delegate (NetworkErrorCode errorCode) {
			                                            	// A failed instantiation only clears the loading
			                                            	// flag, which leaves m_model null.
			                                            	m_isLoadingObj = false;
			                                            },
		                                                m_modelRoot.transform,
		                                                Vector3.zero);
		
		SetDecorationName(decorationPos);
		
		// If the load callback has not run yet, this is null, because the previous model was
		// destroyed above.
		return m_model;
	}

	public void SetDecorationName(int pos){
		m_decorationBtnName = "UserDecoration_" + pos;
		// The button itself is named later by RefreshBtn in Update, since the model may not be
		// loaded yet.
		m_refreshBtnFlag = true;
	}

	void RefreshBtn()
	{
		// Without a model the flag stays set, so the rename is retried on the next frame.
		if(m_model == null){
			return;
		}

		BoxCollider[] boxColliders = m_model.transform.GetComponentsInChildren<BoxCollider>(true);
		// Only the first box collider gets a Button; with none, the flag is still cleared and no
		// button is set.
		foreach(BoxCollider box in boxColliders){
			m_button = box.gameObject.GetComponent<Button>();
			if(m_button == null){
				m_button = box.gameObject.AddComponent<Button>();
			}
			
			m_button.SetBtnName(m_decorationBtnName);
			break;
		}
		
		m_refreshBtnFlag = false;
	}

	protected override void Update()
	{
		base.Update();
		
		if(m_refreshBtnFlag){
			RefreshBtn();
		}

		resetAnim();
	}

	public override Vector3 GetBuildingButtonTargetPos(){
		// Prefers the named button, then the model's first box collider, then the base position.
		if(m_button != null){
			return m_button.transform.position;
		}

		if(m_model != null){
			BoxCollider[] boxColliders = m_model.transform.GetComponentsInChildren<BoxCollider>(true);
			foreach(BoxCollider box in boxColliders){
				return box.transform.position;
			}
		}

		return base.GetBuildingButtonTargetPos();
	}	

	// utils
	public class ModelParser {
		private int m_prefabId;
		private int m_resourceId;
		private int m_color;
		
		public ModelParser(int resourceId){
			Parse(resourceId);
		}
		
		private void Parse(int resourceId) {
			m_resourceId = resourceId;
			// Drops the last digit: 2403 * 0.1f truncates to 240, which gives prefab id 2400.
			m_prefabId = (int)(m_resourceId * 0.1f) * 10;
			
			string resourceStr = resourceId.ToString();
			// The last decimal digit is the colour, for example 3 for 2403.
			m_color = int.Parse(resourceStr.Substring(resourceStr.Length - 1));
		}
		
		public string prefabName {
			get {
				return m_prefabId.ToString() + "Prefab";
			}
		}
		
		public int prefabId {
			get {
				return m_prefabId;
			}
		}

		public int resourceId {
			get {
				return m_resourceId;
			}
		}
		
		public int color {
			get {
				return m_color;
			}
		}
		
		public int textureId {
			get {
				// Rebuilds the id from the prefab id and the colour: 2400 + 3 = 2403.
				return m_prefabId + m_color;
			}
		}
	}
}
