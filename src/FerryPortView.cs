/*
 * Shows the ferry port model for a level. SetLevel destroys any current model, then loads that
 * level's prefab asynchronously under m_root. The loaded model becomes tappable as BtnFerryPort,
 * gets its render order adjusted and is registered as the interaction target. A serial number
 * discards results from loads that a newer SetLevel call has replaced. When load is false, a
 * one-off effect plays for two seconds.
 */
using UnityEngine;

public class FerryPortView : InteractableView
{
    [SerializeField]
    GameObject m_root;
    
    GameObject m_model;
    
    [SerializeField]
    int m_level;  
    
    GameObject m_effect;
    int m_loadSerial;
    
    public void SetLevel(int level, bool load = true, bool force = false)
    {
        // Setting the same level again does nothing unless force is set.
        if( m_level == level && !force ) {
            return;
        }
        
        m_level = level;
        
        if( m_model != null ) {
            SetInteractableTarget(null);
            GameObject.Destroy(m_model);
            m_model = null;
        }
        
        string levelStr = level.ToString("D2");
        // Each call bumps the serial. A callback whose captured serial no longer matches destroys
        // its object, so only the latest request's model survives; level 3 loads the label suffix
        // 03.
        int loadSerial = ++m_loadSerial;
        
        Singleton<ResourceManager>.I.InstantiateGameObjectAsync(
            PartialAssetBundleLabel.ResortModels__FerryPort__ + levelStr,
            levelStr, delegate (GameObject instantiatedObject){
                if (loadSerial != m_loadSerial) {
                    GameObject.Destroy(instantiatedObject);
                    return;
                }
                m_model = instantiatedObject;
                
                Button button = m_model.AddComponent<Button>();
                button.SetBtnName("BtnFerryPort");
                
                foreach( var renderer in m_model.GetComponentsInChildren<Renderer>(true) )
                {
                    // レンダラーが使用するマテリアルのシェーダー変更
                    renderer.material.shader = Shader.Find( renderer.sharedMaterial.shader.name );
                    // Objects whose name contains _alpha go to queue 3000, Unity's transparent
                    // queue, so they draw after opaque geometry.
                    if (!renderer.gameObject.name.Contains ("_alpha")) {
                        renderer.material.renderQueue = 1001;// アクリルの後に描かれる必要がある
                    } else {
                        renderer.material.renderQueue = 3000;
                    }
                }
                
                SetInteractableTarget(m_model);


				// Only when load is false is the effect spawned 11 units back from this view; it
				// is destroyed and cleared after 2 seconds.
				if (!load) {

					// エフェクトの生成	
					Util.GetResourceGameObject(ref m_effect, "Prefabs/Effect/Resort/HeadOfficeEffect", transform, new Vector3(0, 0, -11));
					Util.SetTimeOut(this, 2, delegate()
					{
						GameObject.Destroy(m_effect);
						m_effect = null;
					});
				}

                
            }, delegate (NetworkErrorCode errorCode){
            }, tempParent:m_root.transform, localPosition:Vector3.zero, syncLoading: true);
    }
}
