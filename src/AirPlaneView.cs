/*
 * Drives one airplane in the resort scene. Create loads the view prefab, and Init loads the plane
 * model and then its texture asynchronously; the view counts as ready only after both arrive.
 * Callers start a movement with TakeOff, TouchDown or InAirport, which record the start and end
 * poses, the start time and an optional end callback, or they park the plane with StayAirport.
 * Each frame Update plays any queued sound, holds the clock still while waiting, and passes
 * control to the update method for the current kind. Those methods interpolate by elapsed time
 * over playTime and fire the end callback when the run finishes. Refresh hides the plane and stops
 * any run.
 */
using UnityEngine;

public class AirPlaneView : InteractableView {
  [SerializeField] Transform m_root;
  [SerializeField] Transform m_root2d;
  [SerializeField] Vector3 m_startPoint;
  [SerializeField] Vector3 m_endPoint;
  [SerializeField] Quaternion m_startRotation;
  [SerializeField] Quaternion m_endRotation;

  /// <summary>
  /// Take-off angles are blended by climb progress: yaw stays at 90 while the z angle rises from 0
  /// to 25.
  /// </summary>
  Vector3 m_startTakeoffEulerAngles = new Vector3( 0.0f, 90.0f, 0.0f );
  Vector3 m_endTakeoffEulerAngles = new Vector3( 0.0f, 90.0f, 25.0f );

  /// <summary>
  /// Touch-down angles are blended by t across the whole run: at a yaw of -90, the z angle goes
  /// from -20 to -5.
  /// </summary>
  Vector3 m_startTouchdownEulerAngles = new Vector3( 0.0f, -90.0f, -20.0f );
  Vector3 m_endTouchdownEulerAngles = new Vector3( 0.0f, -90.0f, -5.0f );

  [SerializeField] Kind m_animationKind = Kind.InFlight;
  /// <summary>
  /// Set to -1 by TakeOff, TouchDown and Refresh and to 0 when a touch-down completes; callers can
  /// also set it through airportIndex.
  /// </summary>
  int m_airportIndex = -1;

  /// <summary>
  /// Base height of the flight path: take-off climbs to m_minY + 6, and touch-down descends from
  /// m_minY + 6 back to it.
  /// </summary>
  [SerializeField] float m_minY = 10.0f;
  [SerializeField] int m_id;
  [SerializeField] int m_planeFerryId;
  /// <summary>
  /// Elapsed time is measured from m_startTime, which Update moves forward while m_wait is set, so
  /// a paused run resumes where it stopped.
  /// </summary>
  float m_startTime;
  float m_playTime;
  float m_delayTime;
  /// <summary>
  /// Set only at the end of the texture callback in Init; the failure callbacks leave it false.
  /// </summary>
  bool m_ready = false;

  bool m_playingAnimation = false;
  /// <summary>
  /// Invoked by the per-kind update on the frame its run ends. m_playingAnimation is cleared first,
  /// so later frames return early and the callback does not fire again for that run.
  /// </summary>
  System.Action m_onEndCallback = null;

  bool m_outlineActive;

  SoundHelper m_soundHelper = null;
  bool m_bSoundRequest = false;

  GameObject m_model = null;

  ResortAIManager m_aiManager;

  /// <summary>
  /// Fraction of the take-off run, from 0 to 1, from which height and tilt start to change.
  /// </summary>
  float m_objectMovingUpStartRate;

  /// <summary>
  /// While true, Update skips base.Update and all animation and adds each frame's delta to
  /// m_startTime, which freezes progress.
  /// </summary>
  [SerializeField] private bool m_wait = false;

  public delegate void InstantiatedCallback( AirPlaneView instantiatedAirPlaneView );

  public enum Kind {
     Storage = 0
    ,TakeOff
    ,InFlight
    ,TouchDown
    ,InAirport
  }

  //--------------------------------------------------------------------
  // プロパティ
  //--------------------------------------------------------------------

  public Transform Root2D { get { return m_root2d; } }

  public int Id { get { return m_id; } }

  public int planeFerryId { get { return m_planeFerryId; } }

  public bool ready { get { return m_ready; } }

  public Kind kind {
    get {
      return m_animationKind;
    }
    set {
      m_animationKind = value;
    }
  }

  public int airportIndex {
    get {
      return m_airportIndex;
    }
    set {
      m_airportIndex = value;
    }
  }

  //--------------------------------------------------------------------
  // public関数
  //--------------------------------------------------------------------

  private void Awake()
  {
  }

  /// <summary>
  /// Loads the view prefab into airPlaneView under parent, clears its rotation, applies the scale,
  /// then starts Init's asynchronous model load. The callback runs once the model and texture are
  /// applied, just before ready becomes true.
  /// </summary>
  public static void Create( ref AirPlaneView airPlaneView
                          , Transform parent, int id, int resourceId, int planeFerryId
                          , ResortAIManager aiManager
                          , InstantiatedCallback callback
                          , Vector3 scale
                          , bool outlineActive = false
                          )
  {
    Util.GetResourceObject<AirPlaneView>( ref airPlaneView, "Prefabs/Resort/AirPlane", parent, Vector3.zero );
    airPlaneView.transform.localScale = scale;
    airPlaneView.transform.localEulerAngles = Vector3.zero;

    // AirPlaneView前の処理(LoadTextureAndAssign)が存在していない為、Initに移動
    airPlaneView.Init( id, resourceId, planeFerryId, outlineActive, aiManager, callback );
  }

  public void SetSoundActive( bool active )
  {
    // Passing true includes inactive children, so audio sources on hidden objects are switched as
    // well.
    var diskSounds = gameObject.GetComponentsInChildren<AudioSource>( true );
    foreach( var audio in diskSounds ) {
      audio.enabled = active;
    }
  }

  public void AddButton( )
  {
    // Needs m_model, which is assigned only when Init's model instantiation completes.
    m_model.AddComponent<Button>( );
    m_model.GetComponent<Button>( ).SetBtnName( "AirPlane_" + m_planeFerryId );
    m_model.GetComponent<Button> ().SetSoundName ("51");
  }

  public GameObject Model {
    get {
      return m_model;
    }
  }
  
  void Init( int id, int resourceId, int planeFerryId, bool outlineActive, ResortAIManager aiManager, InstantiatedCallback callback )
  {
    m_soundHelper = GetComponent< SoundHelper >( );
    // Linear rolloff between 50 and 500 units makes the sound fade with distance from the listener
    // and fall silent beyond 500.
    m_soundHelper.seAudioSource.rolloffMode = AudioRolloffMode.Linear;
    m_soundHelper.seAudioSource.minDistance = 50f;
    m_soundHelper.seAudioSource.maxDistance = 500f;

    m_id = id;
    m_planeFerryId = planeFerryId;
    m_outlineActive = outlineActive;

    m_aiManager = aiManager;

    ResortTrafficModelParser resortTrafficModelParser = new ResortTrafficModelParser( resourceId );
    // Each bundle path is the label name followed by a parsed id: prefabId for the model bundle
    // and resourceId for the texture bundle.
    string modelBundlePath = PartialAssetBundleLabel.TrafficModels__.ToString()
                           + resortTrafficModelParser.prefabId.ToString();

    string loadTexturePath = PartialAssetBundleLabel.TrafficTextures__.ToString() + resortTrafficModelParser.resourceId.ToString();
    Singleton<ResourceManager>.I.InstantiateGameObjectAsync( modelBundlePath
                                                           , resortTrafficModelParser.prefabName
                                                           , ( GameObject instantiatedObject ) => {
      m_model = instantiatedObject;

      // The model stays hidden until its texture arrives, so it is never shown untextured.
      m_model.SetActive( false );

      // inProgressCountは使用しない方向で仕様変更
      Singleton<ResourceManager>.I.LoadAsync<Texture>( loadTexturePath
                                                               , resortTrafficModelParser.resourceId.ToString()
                                                               , ( Texture assetObject ) =>
      {
        // Window遷移中で遅れてFinishCallbackが返ってきた場合
        if( this == null )
          return;
        m_model.SetActive( true );

        // The outline shader is chosen once, from the flag passed to Create.
        var shader = m_outlineActive ? Shader.Find( "Custom/Outline" ): Shader.Find( "Custom/Albedo" );

        Renderer[] rendererArray = instantiatedObject.transform.GetComponentsInChildren< Renderer >( true );
        foreach( Renderer renderer in rendererArray ) {
          // renderer.material gives each renderer its own material instance, so these changes
          // leave shared materials untouched.
          renderer.material.shader = shader;
          renderer.material.mainTexture = assetObject;
        }

        // The callback runs before the rotation and scale reset below and before ready is set, so
        // it sees the prefab's own transform and ready still false.
        if( callback != null ) {
          callback( this );
        }

        instantiatedObject.transform.localEulerAngles = Vector3.zero;
        instantiatedObject.transform.localScale = Vector3.one;

        SetInteractableTarget( m_model );

        m_ready = true;
      }
      , ( NetworkErrorCode failedCode ) =>
      {
      });
    } , ( NetworkErrorCode failedCode ) =>
    {
    }
    , m_root.transform
    , Vector3.zero
    , false
    );
  }

  /// <summary>
  /// Only flags the request; the sound plays on the next Update, even while the view is waiting.
  /// </summary>
  public void PlaySound( )
  {
      m_bSoundRequest = true;
  }

  /// <summary>
  /// Starts a climb-out run over playTime seconds. Only x follows the two points; z keeps
  /// startPoint's z, and height comes from m_minY.
  /// </summary>
  public void TakeOff( Vector3 startPoint, Vector3 endPoint, float playTime, System.Action onEndCallback = null )
  {
    m_startPoint = startPoint;
    m_endPoint = endPoint;

    m_playingAnimation = true;
    m_startTime = Time.time;
    m_playTime = playTime;
    m_delayTime = 0.0f;

    m_airportIndex = -1;
    m_onEndCallback = onEndCallback;
    m_animationKind = Kind.TakeOff;

    transform.localEulerAngles = new Vector3( 0.0f, 90.0f, 0.0f );
    transform.localPosition = m_startPoint;
    // Scale depends on whether the ferry id is 6: 0.7 for that id, 0.45 otherwise.
    transform.localScale = m_planeFerryId == 6 ? new Vector3( 0.7f, 0.7f, 0.7f ) : new Vector3( 0.45f, 0.45f, 0.45f );

    // Activated here because a finished run deactivates the object.
    gameObject.SetActive( true );

    SetSoundActive( true );
    PlaySound( );
  }

  /// <summary>
  /// Same set-up as TakeOff, but UpdateTouchDown traces the descent, and its angles replace this
  /// initial yaw of 90 on the first frame.
  /// </summary>
  public void TouchDown( Vector3 startPoint, Vector3 endPoint, float playTime, System.Action onEndCallback = null )
  {
    m_startPoint = startPoint;
    m_endPoint = endPoint;

    m_playingAnimation = true;
    m_startTime = Time.time;
    m_playTime = playTime;
    m_delayTime = 0.0f;

    m_airportIndex = -1;
    m_onEndCallback = onEndCallback;
    m_animationKind = Kind.TouchDown;

    transform.localEulerAngles = new Vector3( 0.0f, 90.0f, 0.0f );
    transform.localPosition = m_startPoint;
    transform.localScale = m_planeFerryId == 6 ? new Vector3( 0.7f, 0.7f, 0.7f ) : new Vector3( 0.45f, 0.45f, 0.45f );

    gameObject.SetActive( true );

    SetSoundActive( true );
    PlaySound( );
  }

  /// <summary>
  /// Moves along all three axes and blends rotation between the two poses, starting delayTime
  /// seconds after the call. airportIndex is left unchanged, and the sound is switched off.
  /// </summary>
  public void InAirport( Vector3 iStartPosition, Quaternion iStartRotation
                       , Vector3 iEndPosition, Quaternion iEndRotation
                       , float playTime, float delayTime, System.Action onEndCallback = null )
  {
    m_startPoint = iStartPosition;
    m_endPoint = iEndPosition;

    m_startRotation = iStartRotation;
    m_endRotation = iEndRotation;

    m_playingAnimation = true;
    m_startTime = Time.time;
    m_playTime = playTime;
    m_delayTime = delayTime;

    m_onEndCallback = onEndCallback;

    m_animationKind = Kind.InAirport;

    transform.localPosition = m_startPoint;
    transform.localRotation = m_startRotation;
    transform.localScale = m_planeFerryId == 6 ? new Vector3( 0.4f, 0.4f, 0.4f ) : new Vector3( 0.45f, 0.45f, 0.45f );

    gameObject.SetActive( true );

    SetSoundActive( false );
  }

  /// <summary>
  /// m_playingAnimation is false, so Update never reaches the per-kind code and the stored callback
  /// is not called for this pose.
  /// </summary>
  public void StayAirport( Vector3 iPosition, Quaternion iRotation, System.Action onEndCallback = null )
  {
    m_playingAnimation = false;
    m_onEndCallback = onEndCallback;

    m_animationKind = Kind.InAirport;

    transform.localPosition = iPosition;
    transform.localRotation = iRotation;
    transform.localScale = m_planeFerryId == 6 ? new Vector3( 0.4f, 0.4f, 0.4f ) : new Vector3( 0.45f, 0.45f, 0.45f );

    gameObject.SetActive( true );
    SetSoundActive( false );
  }

  public void SetWait( bool wait )
  {
    m_wait = wait;
  }

  void UpdateTakeOff()
  {
    // Reaching 1 clamps t, ends the run and hides the plane, but this frame still places the plane
    // at the end values.
    float t = ( Time.time - m_startTime ) / m_playTime;

    if( t >= 1.0f ) {
      t = 1.0f;

      m_playingAnimation = false;
      gameObject.SetActive( false );
    }

    float x= Mathf.Lerp( m_startPoint.x, m_endPoint.x, t );
    float y = 0.0f;

    if( t >= m_objectMovingUpStartRate ) {  // 指定割合以降は上にあげる
      // Rescales the rest of t to the range 0 to 1. With a rate of 0.5 and t = 0.75, utYmove is
      // 0.5, so y = m_minY + 3 (13 with the default 10) and the z angle is 12.5.
      float utYmove = ( t - m_objectMovingUpStartRate ) / ( 1.0f - m_objectMovingUpStartRate );
      y = Mathf.Lerp( m_minY, 6.0f + m_minY, utYmove );

      transform.localEulerAngles = Vector3.Lerp( m_startTakeoffEulerAngles, m_endTakeoffEulerAngles, utYmove );
    }
    // z is kept from the current position, which TakeOff set from startPoint.
    transform.localPosition = new Vector3( x, y , transform.localPosition.z );

    if( !m_playingAnimation && ( m_onEndCallback != null ) ) {
      m_onEndCallback();
    }
  }

  void UpdateTouchDown()
  {
    float t = ( Time.time - m_startTime ) / m_playTime;

    if( t >= 1.0f ) {
      t = 1.0f;

      m_playingAnimation = false;
      // Index 0 is set once the descent completes.
      m_airportIndex = 0;
      gameObject.SetActive( false );
    }

    float x = Mathf.Lerp( m_startPoint.x, m_endPoint.x, t );
    // Height and tilt follow t over the whole run: at t = 0.5 with m_minY at 10, y is 13 and the z
    // angle is -12.5.
    float y = Mathf.Lerp( 6.0f + m_minY, m_minY, t );
    transform.localEulerAngles = Vector3.Lerp( m_startTouchdownEulerAngles, m_endTouchdownEulerAngles, t );

    transform.localPosition = new Vector3( x, y , transform.localPosition.z );

    if( !m_playingAnimation && ( m_onEndCallback != null ) ) {
      m_onEndCallback();
    }
  }

  void UpdateInAirport()
  {
    // Time elapsed after the delay; during the delay the method returns before moving anything.
    // Example: with a 1 s delay and a 2 s playTime, 2 s after InAirport currentTime is 1 and t is
    // 0.5.
    float currentTime = ( Time.time - ( m_startTime + m_delayTime ) );
    if( currentTime <= 0.0f ) {

      return;
    }

    float t = currentTime / m_playTime;

    if( t >= 1.0f ) {
      t = 1.0f;

      m_playingAnimation = false;
    }

    float x = Mathf.Lerp( m_startPoint.x, m_endPoint.x, t );
    float y = Mathf.Lerp( m_startPoint.y, m_endPoint.y, t );
    float z = Mathf.Lerp( m_startPoint.z, m_endPoint.z, t );

    // Rotation is blended with the same t as position, so the two reach the end pose together.
    transform.localRotation = Quaternion.Lerp( m_startRotation, m_endRotation, t );
    transform.localPosition = new Vector3( x, y, z );

    if( !m_playingAnimation && ( m_onEndCallback != null ) ) {
      m_onEndCallback();
    }
  }

  protected override void Update()
  {
    // Handled before the wait check, so a queued sound still plays while the view is frozen.
    if( m_bSoundRequest ) {
      m_bSoundRequest = false;
      Singleton< SoundManager >.I.PlaySoundWithHelper( m_soundHelper, 51, false, false, 1.0f );
    }

    if( m_wait ) {
      // 経過させない
      m_startTime += Time.deltaTime;
      return;
    }

    base.Update();

    if( !m_playingAnimation ) {
      return;
    }

    // The Storage and InFlight kinds do nothing here, so the plane stays where it was last placed.
    switch( m_animationKind ) {

    case Kind.Storage:
      // 格納時は何もせずに待機
      break;

    case Kind.InFlight:
      // 飛行時は何もせずに待機
      break;

    case Kind.TakeOff:
      UpdateTakeOff();
      break;

    case Kind.TouchDown:
      UpdateTouchDown();
      break;

    case Kind.InAirport:
      UpdateInAirport();
      break;
    }
  }

  /// <summary>
  /// Returns to a hidden idle state by clearing waiting, the airport index and any run. A Storage
  /// plane keeps its kind; any other kind becomes InFlight.
  /// </summary>
  public void Refresh()
  {
    SetWait( false );
    m_airportIndex = -1;
    m_playingAnimation = false;

    gameObject.SetActive( false );

    if( m_animationKind != Kind.Storage ) {
      m_animationKind = Kind.InFlight;
    }
  }

  void RefreshTexture( Texture texture )
  {
    // Needs m_model; replaces only the main texture and keeps the shader chosen in Init.
    Renderer[] rendererArray = m_model.transform.GetComponentsInChildren< Renderer >( true );
    foreach( Renderer renderer in rendererArray ) {
      renderer.material.mainTexture = texture;
    }
  }

  /// <summary>
  /// Loads the texture for resourceId and applies it to the loaded model. successAction runs only
  /// on success; a failed load does nothing.
  /// </summary>
  public void SetTextureAsync( int resourceId, System.Action successAction = null )
  {
    ResortTrafficModelParser resortTrafficModelParser = new ResortTrafficModelParser( resourceId );
    string loadTexturePath = PartialAssetBundleLabel.TrafficTextures__.ToString()
                           + resortTrafficModelParser.resourceId.ToString();

    Singleton< ResourceManager >.I.LoadAsync<Texture>( loadTexturePath
                                                     , resortTrafficModelParser.resourceId.ToString()
                                                     , ( Texture assetObject ) =>
    {
      // Window遷移中で遅れてFinishCallbackが返ってきた場合
      if( this == null )
        return;

      RefreshTexture( assetObject );

      if( successAction != null ) {
        successAction();
      }
    }, (NetworkErrorCode failedCode ) =>
    {
    } );
  }
}
