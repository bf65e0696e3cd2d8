/*
 * Pans and zooms an orthographic camera from touch or mouse input. The view rectangle m_rect stays
 * inside m_arrowRect, and its size stays between m_minRect and m_arrowRect. HandleEvent tries a
 * pinch first and falls back to a one-pointer slide. Both map the world-space drag into m_rect,
 * then write m_rect back to the camera's size and position. Each SetStateReady call replays the
 * last drag step reduced by a tenth, which gives momentum after release.
 */
using UnityEngine;

public class HallFeildCamera : MonoBehaviour {

    public enum State
	{
		Ready,
		Pinch,
		Slide,
	}

    private State m_state = State.Ready;
    /// <summary>
    /// Outer bounds that the view must stay inside; they also set the largest view size.
    /// </summary>
    [SerializeField] private Rect m_arrowRect;
    /// <summary>
    /// Only the width and height are read, as the smallest view size.
    /// </summary>
    [SerializeField] private Rect m_minRect;
    /// <summary>
    /// Current view in the camera's local x/y; its size is rebuilt from the camera in Start.
    /// </summary>
    [SerializeField] private Rect m_rect;

    /// <summary>
    /// World point under the pointer at the previous sample.
    /// </summary>
    private Vector3 m_beforePos;
    /// <summary>
    /// Finger distance in pixels at the previous pinch sample.
    /// </summary>
    private float m_beforeDist;
    
    /// <summary>
    /// Last drag step in m_rect coordinates, reused for momentum.
    /// </summary>
    private Vector2 m_vec2DifPos;
    private float m_slidePowerX;
    private float m_slidePowerY;

    /// <summary>
    /// Set by a pinch move, so that the next SetStateReady drops momentum instead of drifting after
    /// a zoom.
    /// </summary>
    private bool m_pinchFlag = false;
    private float m_timer;
    private Vector3 m_beganPos;
	
	void Awake () {
	}
	
	void Start () {
        // For example, an orthographicSize of 5 and an aspect of 1.5 give a 10 by 15 view.
        float height = camera.orthographicSize * 2.0f;
        float width  = height * camera.aspect;
        transform.eulerAngles = new Vector3(Mathf.Asin(0.754717f) * Mathf.Rad2Deg, 45, 0);

        m_rect = new Rect(0, 0, width, height);

        Vector2 pos = new Vector2(camera.transform.localPosition.x, camera.transform.localPosition.y);
        // Only the inspector size of the bounds is kept; both rectangles are centred on the
        // camera's current position.
        m_arrowRect.center = pos;
        m_rect.center = pos;

        m_pinchFlag    = false;
	}
	
	public void HandleEvent () {
        // A pinch claims the frame, so the slide is not checked.
        if(CheckPinch() || CheckSlide()){ return; }
	}

    public void SetStateReady()
    {
        m_state = State.Ready;

        if(m_pinchFlag)
        {
            m_pinchFlag = false;
            m_vec2DifPos = Vector2.zero;
        }


        if(m_vec2DifPos == Vector2.zero){ return; }
        if(Mathf.Abs(m_vec2DifPos.x) <= 0.01f && Mathf.Abs(m_vec2DifPos.y) <= 0.01f)
        {
            m_vec2DifPos = Vector2.zero;
        }

        // Each call moves the step a tenth closer to zero on each axis, so (0.2, -0.1) becomes
        // (0.18, -0.09).
        m_slidePowerX = Mathf.Abs(m_vec2DifPos.x / 10);
        m_slidePowerY = Mathf.Abs(m_vec2DifPos.y / 10);

        m_vec2DifPos.x += m_vec2DifPos.x > 0 ? -m_slidePowerX : m_slidePowerX;
        m_vec2DifPos.y += m_vec2DifPos.y > 0 ? -m_slidePowerY : m_slidePowerY;

        UpdatePosition(m_vec2DifPos * 1.5f);
        UpdateRect();
    }
    
    public bool CheckPinch()
    {
        // Active with exactly two touches or while Fire2 is held. Otherwise it returns false so
        // that CheckSlide runs.
        if(Input.touchCount != 2 && !Input.GetButton("Fire2")){ return false; }

        TouchPhase phase = TouchPhase.Canceled;
        Vector3 p0 = Vector3.zero;
        Vector3 p1 = Vector3.zero;
        if( Input.touchCount > 0 )
        {
            if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began){
                phase = TouchPhase.Began;
            }
            else if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended){
                phase = TouchPhase.Ended;
            }
            else if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved){
                phase = TouchPhase.Moved;
            }
            p0 = Input.GetTouch(0).position;
            p1 = Input.GetTouch(1).position;

        }
        else
        {
            if(Input.GetMouseButtonDown(0)){
                phase = TouchPhase.Began;
            }
            else if(Input.GetMouseButton(0)){
                phase = TouchPhase.Moved;
            }
            else if(Input.GetMouseButtonUp(0)){
                phase = TouchPhase.Ended;
            }
            // Mouse emulation pinches between the screen centre and the cursor, so moving the
            // cursor toward the centre zooms out.
            p0 = new Vector3(Screen.width/2f, Screen.height/2f);
            p1 = Input.mousePosition;
        }

        switch(phase)
        {
        case TouchPhase.Began:
            m_beforeDist = Vector3.Distance(p0, p1);
            // The distance is clamped to 1 pixel so the rate below never divides by zero.
            if(m_beforeDist < 1.0f) { m_beforeDist = 1.0f; }
            
            m_beforePos  = camera.ScreenToWorldPoint( Vector3.Lerp(p0,p1,0.5f) );
            break;
            
        case TouchPhase.Moved:
            float dist = Vector3.Distance(p0, p1);
            if(dist < 1.0f) { dist = 1.0f; }
            
            // Fingers closing give a rate above 1, which enlarges the view. For example, 200 px
            // down to 100 px gives 2.
            float rate = m_beforeDist / dist;
            
            Vector3 screenPos = Vector3.Lerp(p0,p1,0.5f);
            Vector3 nowPos = camera.ScreenToWorldPoint( screenPos );
            Vector3 dif = nowPos - m_beforePos;
            // The midpoint's world-space change is mapped into m_rect coordinates, with the same
            // formula CheckSlide uses.
            m_vec2DifPos = new Vector2(dif.x-dif.y, dif.x+dif.z);
            UpdatePosition( m_vec2DifPos * 1.5f);
            UpdateScale(rate, screenPos);
            UpdateRect();    
            m_beforeDist = dist;
            // The point is re-read after UpdateRect moved the camera, so the next step is measured
            // against the new view.
            m_beforePos  = camera.ScreenToWorldPoint(screenPos);
            m_pinchFlag = true;
            break;
        case TouchPhase.Ended:
            m_state = State.Ready;
            break;
            
            
            
            
        }
        return true;
    }
    
    public bool CheckSlide()
    {
        TouchPhase phase = TouchPhase.Canceled;
        Vector3 p = Vector3.zero;
        if( Input.touchCount > 0 )
        {
            phase = Input.GetTouch(0).phase;
            // Outside the Slide state every touch frame counts as Began. Began only records the
            // point, enters Slide and returns false.
            phase = m_state == State.Slide ? Input.GetTouch(0).phase : TouchPhase.Began;
            p = Input.GetTouch(0).position;
        }
        else
        {
            // The mouse path follows the same rule, whether or not a button is pressed.
            if(Input.GetMouseButtonDown(0) || m_state != State.Slide){
                phase = TouchPhase.Began;
            }
            else if(Input.GetMouseButton(0)){
                phase = TouchPhase.Moved;
            }
            else if(Input.GetMouseButtonUp(0)){
                phase = TouchPhase.Ended;
            }
            p = Input.mousePosition;
        }

        switch(phase)
        {
        case TouchPhase.Began:
            m_timer = 0f;
            m_beganPos  = p;
            m_beforePos = camera.ScreenToWorldPoint( p );
            m_state = State.Slide;
            return false;
        case TouchPhase.Moved:
            m_timer += Time.deltaTime;
            Vector3 nowPos = camera.ScreenToWorldPoint( p );
            Vector3 dif = nowPos - m_beforePos;
            m_vec2DifPos = new Vector2(dif.x-dif.y, dif.x+dif.z);
            UpdatePosition( m_vec2DifPos * 1.5f);
            UpdateRect();
            m_beforePos = camera.ScreenToWorldPoint(p);
            break;
        case TouchPhase.Ended:
            m_state = State.Ready;
            break;
        }
        return true;
    }

    /// <summary>
    /// Shifts the centre to the pinch point, scales, clamps the size, then shifts back, so the
    /// pinch point stays put. For example, with origin.x 0.25, width 10 and rate 0.5, the centre
    /// moves +2.5 then -1.25.
    /// </summary>
    private void UpdateScale(float rate, Vector3 originPos)
    {
        Vector3 origin = camera.ScreenToViewportPoint(originPos) - Vector3.one*0.5f;
        Vector2 center = m_rect.center;
        center.x += (m_rect.width  * (origin.x));
        center.y += (m_rect.height * (origin.y));
        m_rect.center = center;
        
        m_rect.width  *= rate;
        m_rect.height *= rate;
        
        // Clamps the width into the min and arrow range and applies the same factor to both axes,
        // keeping the aspect. A width of 30 against an arrow width of 20 gives 2/3. If the minimum
        // exceeds the bound, the minimum wins.
        float maxScale = Mathf.Max(Mathf.Min(m_arrowRect.width, m_rect.width), m_minRect.width) / m_rect.width;
        m_rect.width  *= maxScale;
        m_rect.height *= maxScale;
        rate *= maxScale;
        
        maxScale = Mathf.Max(Mathf.Min(m_arrowRect.height, m_rect.height), m_minRect.height) / m_rect.height;
        m_rect.width  *= maxScale;
        m_rect.height *= maxScale;
        rate *= maxScale;
        
        center.x -= (m_rect.width  * (origin.x));
        center.y -= (m_rect.height * (origin.y));
        m_rect.center = center;
    }

    private void UpdatePosition(Vector2 pos)
    {
        // Subtracting makes the content follow the pointer. Each axis is then pushed back inside
        // m_arrowRect. When the view is wider than the bounds, the min edge is aligned.
        m_rect.center -= pos;

        Vector2 center = m_rect.center;
        if(m_rect.xMin < m_arrowRect.xMin) { center.x += m_arrowRect.xMin - m_rect.xMin; }
        else if(m_rect.xMax > m_arrowRect.xMax) { center.x += m_arrowRect.xMax - m_rect.xMax; }
        if(m_rect.yMin < m_arrowRect.yMin) { center.y += m_arrowRect.yMin - m_rect.yMin; }
        else if(m_rect.yMax > m_arrowRect.yMax) { center.y += m_arrowRect.yMax - m_rect.yMax; }
        m_rect.center = center;
    }

    private void UpdateRect()
    {
        // Only the height is set; the camera's aspect gives the width.
        camera.orthographicSize = m_rect.height / 2;
        Vector3 localPos = camera.transform.localPosition;
        localPos.x = m_rect.center.x;
        localPos.y = m_rect.center.y;
        camera.transform.localPosition = localPos;
    }

}
