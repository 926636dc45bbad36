using UnityEngine;

// Rocky's colour/IR sensor: looks along its forward axis up to 40 cm and reads what it sees: its colour (0..255 a
// component), the infrared light it sends back (0..100, less the farther it is) and its distance in cm (40: nothing).
public class processsensor : MonoBehaviour {
    public uint valcolr, valcolg, valcolb, valir;
    public float distance;
    void Update() {
        RaycastHit hit;
        Color32 c = Color.black;
        distance = 40;
        if (Physics.Raycast(transform.position, transform.forward, out hit, 4f)) {
            distance = hit.distance * 10;
            Renderer r = hit.collider.GetComponent<Renderer>();
            if (r != null) c = r.sharedMaterial.color;
        }
        valcolr = c.r;
        valcolg = c.g;
        valcolb = c.b;
        valir = (uint)((c.r + c.g + c.b) / 3 * (40 - distance) / 40 * 100 / 255);
    }
}
