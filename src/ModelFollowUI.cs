/*
 * Each frame, including in the editor, moves this object to the target's position with a uniform
 * scale. It also maps UI world positions into myCamera's world space.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModelFollowUI : MonoBehaviour {

    public Transform m_target;
    public Camera myCamera;
    public float m_scale = 1.0f;
    void Update()
    {
        if(m_target==null)
        {
            return;
        }
        gameObject.transform.localScale = new Vector3(m_scale, m_scale, m_scale);
        gameObject.transform.position = m_target.transform.position;
    }

    public Vector3 UIWorldPosToWorldPos(Vector3 uiWorldPos)
    {
        Camera camera = NGUITools.FindCameraForLayer(m_target.gameObject.layer);
        // The camera for the target's layer turns the point into viewport coordinates. myCamera
        // maps them back, reusing the same z as depth.
        Vector3 viewportPos = camera.WorldToViewportPoint(uiWorldPos);
        Vector3 worldPos = myCamera.ViewportToWorldPoint(viewportPos);
        return worldPos;
    }
}
