/*
 * Shows a floating "+N" popup with an icon chosen by effect type. It fades in while drifting
 * upward, starts fading out after 1.5 seconds and is destroyed after 3 seconds. SetIcon must be
 * called before ShowIcon, because Update reads the sprite and font that SetIcon sets up.
 */
using UnityEngine;
using System.Collections;

public class UserBuildingCollectEffect : MonoBehaviour {
	public enum EffectType{
		Coin,
		Exp,
		Property,
		PeopleLimit,
		Attract,
		Collect,
		CollectLimit,
		Happiness,
		Screw,
	};

	// テンポラリーエフェクトのアイコン  
	[SerializeField] Transform[] m_effectIcons;
	[SerializeField] exSpriteFont m_font;
	SpriteRenderer m_sprite;
	GameObject m_iconObj;

	bool m_moveFlag;
	[SerializeField] float m_moveSpeed = 1.0f;

	[SerializeField] float m_fadeSpeed = 3.0f;
	[SerializeField] float m_fadeInLimit;
	[SerializeField] float m_fadeOutLimit = 1.0f;
	bool m_fadeFlag;
	int m_fadeDir = -1;
	float m_alpha;

	Color m_colorDefault = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	Color m_colorYellow = new Color(1.0f, 1.0f, 0.0f, 0.0f);
	Color m_colorBrown = new Color(0.4f, 0.2f, 0.11f, 0.0f);
	EffectType m_type;
	public EffectType type { get { return m_type; } }
	bool m_rotRevise;

	public void SetIcon( EffectType type, int num, Camera cam ,bool rotRevise=false)
	{
		int icon = (int)type;
		// The enum value indexes m_effectIcons, so the array order must match EffectType.
		m_iconObj = (GameObject)Instantiate( m_effectIcons[icon].gameObject );
		m_font = transform.GetComponent<exSpriteFont>();

		m_font.renderCamera = cam;
		m_font.text = "+" + Util.FormatNumber( num );

		// Coin, Property, Collect and CollectLimit get yellow text, and every type gets a brown
		// outline; all these colours start at alpha 0, so nothing is visible before ShowIcon.
		switch( type ){
		case EffectType.Coin:
		case EffectType.Property:
		case EffectType.Collect:
		case EffectType.CollectLimit:
		{
			m_font.topColor = m_colorYellow;
			m_font.botColor = m_colorYellow;
			m_font.outlineColor = m_colorBrown;
			break;
		}
		default:
		{
			m_font.topColor = m_colorDefault;
			m_font.botColor = m_colorDefault;
			m_font.outlineColor = m_colorBrown;
			break;
		}
		}

		m_sprite = m_iconObj.GetComponent<SpriteRenderer>();

		m_sprite.color = m_colorDefault;
		Vector3 scale = m_iconObj.transform.localScale;

		m_iconObj.transform.parent = this.transform;
		// The icon sits left of the text and moves further left as the text gets longer: "+50" has
		// length 3, giving x = -0.6 - 0.6 = -1.2.
		m_iconObj.transform.localPosition = new Vector3( -0.6f - 0.2f*m_font.text.Length, 0.1f, -1.0f );
		m_iconObj.transform.localScale = scale;
		m_alpha = 0.0f;
		m_fadeFlag = false;
		m_moveFlag = false;
		m_type = type;
		m_rotRevise = rotRevise;
	}

	public void ShowIcon()
	{
		m_fadeDir = 1;
		m_fadeFlag = true;
		m_moveFlag = true;

		// Destruction is scheduled at 3 seconds whatever the fade state is.
		Destroy( this.gameObject, 3.0f );
		StartCoroutine( FadeOut() );
	}

	IEnumerator FadeOut()
	{
		yield return new WaitForSeconds( 1.5f );
		m_fadeDir = -1;
		m_fadeFlag = true;
	}

	// Update is called once per frame
	void Update()
	{
		if( m_fadeFlag ){
			// Alpha moves by speed times frame time in the current direction and stops at the
			// limit; with the defaults of speed 3 and limit 1, fading in from 0 takes about a
			// third of a second.
			m_alpha += m_fadeDir*m_fadeSpeed*Time.deltaTime;

			if( m_fadeDir > 0 ){
				if( m_alpha >= m_fadeOutLimit ){
					m_alpha = m_fadeOutLimit;
					m_fadeFlag = false;
				}
			}
			else{
				if( m_alpha <= m_fadeInLimit ){
					m_alpha = m_fadeInLimit;
					m_fadeFlag = false;
				}
			}
			m_sprite.color = new Color( m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, m_alpha );
			m_font.topColor = new Color( m_font.topColor.r, m_font.topColor.g, m_font.topColor.b, m_alpha );
			m_font.botColor = new Color( m_font.botColor.r, m_font.botColor.g, m_font.botColor.b, m_alpha );
			m_font.outlineColor = new Color( m_font.outlineColor.r, m_font.outlineColor.g, m_font.outlineColor.b, m_alpha );
		}

		if( m_moveFlag ){
			// Rises one unit per second in local space.
			this.transform.Translate( 0, Time.deltaTime, 0.0f );
		}
	}

	void LateUpdate()
	{
		// Cancels the parent's yaw so the popup keeps facing the same way while its parent
		// rotates.
		if( m_rotRevise ){
			Transform parent = this.transform.parent;
			if( parent != null ){
				this.transform.localEulerAngles = new Vector3( this.transform.localEulerAngles.x, -parent.localEulerAngles.y, this.transform.localEulerAngles.z );
			}
		}
	}

	void OnDestroy()
	{
		m_effectIcons = null;
		m_font = null;
		m_sprite = null;
		m_iconObj = null;
	}
}
