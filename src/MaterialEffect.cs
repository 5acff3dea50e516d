/*
 * Temporarily swaps the material on the first SkinnedMeshRenderer under the owning object for a
 * copy of a loaded material, then restores the previous material and destroys the copy on Stop.
 */
using UnityEngine;

public class MaterialEffect : XObjectEffect {
    private Material m_oldMaterial = null;
    private Material m_newMaterial = null;

    public MaterialEffect(JsonTree prop) : base(prop) {}

    public override bool Start() {
        base.Start();

        if (m_gameObject.IsNullOrDead()) {
            Stop();
            return true;
        }

        // Captured before the name check so there is a material to restore.
        m_oldMaterial = m_gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;

        string materialName = m_prop.GetString("material");
        if (string.IsNullOrEmpty(materialName)) {
            Stop();
            return true;
        }

        m_newMaterial = ResourceManager.LoadMaterial(materialName);
        if (m_newMaterial != null) {
            // A copy is made so that destroying it in Stop leaves the loaded asset intact.
            m_newMaterial = new Material(m_newMaterial);
            m_gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material = m_newMaterial;
        }
        return true;
    }

    public override void Stop() {
        // If loading failed, m_newMaterial stays null and the original material is never touched.
        if (m_gameObject != null && m_newMaterial != null) {
            m_gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material = m_oldMaterial;
            Object.Destroy(m_newMaterial);
        }

        base.Stop();
    }
}
