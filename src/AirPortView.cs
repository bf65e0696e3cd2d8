/*
 * Shows the airport model for a given level. SetLevel destroys the current model, then
 * asynchronously instantiates that level's prefab under m_root and makes it a button and the
 * interaction target. A serial number discards loads that finish after a newer request.
 */
using UnityEngine;

public class AirPortView : InteractableView {
  [SerializeField] GameObject m_root;

  GameObject m_model;
  [SerializeField] int m_level;
  int m_loadSerial;

  GameObject m_effect;
  public void SetLevel( int level, bool load = true, bool force = false )
  {
    // A repeated level is skipped only when load is true; passing false always reloads and also
    // plays the effect below.
    if( ( m_level == level ) && load )
    {
      return;
    }

    m_level = level;

    if( m_model != null )
    {
      SetInteractableTarget( null );

      Destroy( m_model );
      m_model = null;
    }

    // D2 pads the level to two digits, so level 3 becomes "03", which is used as both the bundle
    // suffix and the asset name.
    string levelText = level.ToString( "D2" );
    // Each call increases the serial. With two quick calls, only the second model is kept, and the
    // first is destroyed when it arrives.
    int loadSerial = ++m_loadSerial;

    Singleton< ResourceManager >.I.InstantiateGameObjectAsync( PartialAssetBundleLabel.ResortModels__AirPort__.ToString() + levelText
                                                              , levelText
                                                              , ( GameObject instantiatedObject ) =>
    {
      if( loadSerial != m_loadSerial )
      {
        Destroy( instantiatedObject );
        return;
      }

      m_model = instantiatedObject;

      Button buttonView = m_model.AddComponent<Button>( );
      buttonView.SetBtnName( "BtnAirport" );

      var rendererList = m_model.GetComponentsInChildren<Renderer>(true);
      foreach( var renderer in rendererList ) {
        // sharedMaterial edits affect every renderer using that material; the shader is replaced
        // by the one found under the same name.
        renderer.sharedMaterial.shader = Shader.Find( renderer.sharedMaterial.shader.name );
        renderer.sharedMaterial.renderQueue = 1001;
      }

      // カメラアタッチ
      SetInteractableTarget( m_model );

      if( !load ) {
        // The effect is placed at a fixed offset from this view and destroyed after 2 seconds.
        Util.GetResourceGameObject(ref m_effect,"Prefabs/Effect/Resort/HeadOfficeEffect" ,transform,new Vector3(-8.0f, 0.0f,-2.0f));
        Util.SetTimeOut( this, 2.0f, () => {
            UnityEngine.Object.Destroy(m_effect);
            m_effect = null;
        });
      }
    },
    ( NetworkErrorCode errorCode ) => {
    },
    m_root.transform,
    Vector3.zero,
    true );
  }
}
