/*
 * Draws an archer's shot line and an optional confirmation line with two LineRenderers, each set
 * by two points. Activate and Deactivate switch their visibility, and the draw methods set
 * endpoints and colors. Activate enables the confirmation line only when showConfirmation is set,
 * and the confirmation draw and hide calls do nothing without it.
 */
using UnityEngine;

/// <summary>
/// The visualization of an archer's line of sight
/// </summary>
[RequireComponent(typeof(Archer))]
public class ArrowRenderer : MonoBehaviour
{
    private Archer archer;
    public LineRenderer shotRenderer;
    public LineRenderer confirmationRenderer;
    public bool showConfirmation;

    private void Awake() {
        archer = GetComponent<Archer>();
    }

    public void Activate() {
        shotRenderer.enabled = true;
        confirmationRenderer.enabled = showConfirmation;
    }

    public void Deactivate() {
        shotRenderer.enabled = false;
        confirmationRenderer.enabled = false;
    }

    public void DrawShot(Vector3 from, Vector3 to) {
        shotRenderer.SetPosition(0, from);
        shotRenderer.SetPosition(1, to);
    }

    /// <summary>
    /// Both ends get the same color, so the line is one solid color.
    /// </summary>
    public void DrawShot(Vector3 from, Vector3 to, Color color) {
        shotRenderer.startColor = color;
        shotRenderer.endColor = color;
        DrawShot(from, to);
    }

    /// <summary>
    /// Putting both points on transform.position gives a zero-length line, so nothing shows even
    /// while the renderer stays enabled.
    /// </summary>
    public void ResetLines() {
        shotRenderer.SetPosition(0, transform.position);
        shotRenderer.SetPosition(1, transform.position);
        HideConfirmation();
    }

    public void DrawConfirmation(Vector3 from, Vector3 to, Color color) {
        if (!showConfirmation) {
            return;
        }
        confirmationRenderer.startColor = color;
        confirmationRenderer.endColor = color;
        confirmationRenderer.SetPosition(0, from);
        confirmationRenderer.SetPosition(1, to);
    }

    public void HideConfirmation() {
        if (!showConfirmation) {
            return;
        }
        confirmationRenderer.SetPosition(0, transform.position);
        confirmationRenderer.SetPosition(1, transform.position);
    }
}
