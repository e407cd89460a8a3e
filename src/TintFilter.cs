/*
 * Fades this object's material colour to tintColor and back. Setting visible to false starts the
 * fade toward the tint and true starts the fade back; Update advances stage from 0 and flips the
 * flag when stage reaches 1.
 */
using UnityEngine;

public class TintFilter : MonoBehaviour
{
    public Color tintColor = Color.white;
    /// <summary>
    /// Read in Start from the material, so a Renderer is required.
    /// </summary>
    protected Color origionalColor;

    protected float stage = 0.0f;
    private bool m_isVisible = true;
    private bool m_isTransitioning = false;
    public float speed = 1.0f;

    public void Start()
    {
        origionalColor = this.GetComponent<Renderer>().material.color;
    }

    public void Update()
    {
        if (!m_isTransitioning) return;

        // With speed 2 a fade takes 0.5 seconds; Color.Lerp clamps stage above 1, so the last
        // frame lands on the target.
        stage += Time.deltaTime * this.speed;

        if (m_isVisible)
        {
            this.GetComponent<Renderer>().material.color = Color.Lerp(origionalColor, tintColor, stage);
            if (stage >= 1f)
            {
                m_isTransitioning = false;
                m_isVisible = false;
            }
        }
        else
        {
            this.GetComponent<Renderer>().material.color = Color.Lerp(tintColor, origionalColor, stage);
            if (stage >= 1f)
            {
                m_isTransitioning = false;
                m_isVisible = true;
            }
        }
    }    
    
    public bool visible
    {
        get
        {
            return m_isVisible;
        }
        set
        {
            if (value)
            {
                this.MakeVisible();
            }
            else
            {
                this.MakeInvisible();
            }
        }
    }
    
    private void MakeInvisible()
    {
        // Requests during a fade are dropped, not queued, and visible reports the old state until
        // the fade ends.
        if (m_isTransitioning) return;
        if (!m_isVisible) return;
        
        stage = 0.0f;
        m_isTransitioning = true;
    }
    
    private void MakeVisible()
    {
        if (m_isTransitioning) return;
        if (m_isVisible) return;
        
        stage = 0.0f;
        m_isTransitioning = true;
    }
}
