/*
 * Draws a two-point line from this object to the match's player, and is shown or hidden through
 * the LineRenderer's enabled flag. Both points are refreshed in LateUpdate, which runs after every
 * Update call. The refresh is skipped while the line is hidden or when there is no player.
 */
using UnityEngine;

[RequireComponent(typeof (LineRenderer))]
public class BulletTetherRenderer : MonoBehaviour 
{
    private LineRenderer lineRenderer;
    private Player player;

	// Use this for initialization
	void Start () 
    {
        lineRenderer = GetComponent<LineRenderer>();
        player = Match.Instance.player;
	}

    public void Show()
    {
        lineRenderer.enabled = true;
    }

    public void Hide()
    {
        lineRenderer.enabled = false;    
    }
	
	// Update is called once per frame
	void LateUpdate () 
    {
        if (lineRenderer.enabled && player != null)
        {
            lineRenderer.SetPosition(0, this.transform.position);
            lineRenderer.SetPosition(1, player.transform.position);
        }
	}
}
