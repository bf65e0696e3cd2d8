/*
 * An event icon that switches its icon material between a surprise look and a closed-event look,
 * defaults to the surprise look on Awake, and forwards button naming to its own button.
 */
using UnityEngine;

public class SurpriseView : EventIconView
{
	public enum Kind 
	{
		Surprise,				
		ClosedEvent,		
	}
	
    [SerializeField]
    private Material    m_surpriseMaterial;
    [SerializeField]
    private Material    m_closedEventMaterial;
    [SerializeField]
    private Button      m_button;
    
    public override void SetBtnName(string name)
    {
        m_button.SetBtnName(name);
    }
    
    public void SetKind(Kind kind)
    {
        switch (kind)
        {
	        case Kind.Surprise:
            {
	            // Assigns the shared material slot, so no per-renderer material copy is made.
	            m_objIcon.renderer.sharedMaterial = m_surpriseMaterial;
	        }break;
	            
	        case Kind.ClosedEvent:
            {
	            m_objIcon.renderer.sharedMaterial  = m_closedEventMaterial;
	        }break;
	            
	        default: break;
	    }
    }

    protected override void Awake()
    {
        base.Awake();
        SetKind(Kind.Surprise);
    }
    
	public override SurpriseView GetSurpriseView()
    {
        return this;
    }
}
