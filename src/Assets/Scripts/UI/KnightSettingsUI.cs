/*
 * Screen for picking armour pieces on a knight model: a click raycasts from the mouse and
 * highlights the hit piece, and scrolling moves the camera. The input actions are subscribed once
 * in Awake, enabled only while the screen is active, and unsubscribed on destroy.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class KnightSettingsUI : MonoBehaviour
{
    public KnightHitMesh knight;
    public InputAction clickAction, scrollAction;
    ArmourPiece highlightedPiece;
    CameraController cam;

    public GameObject mainMenu;

    private void Awake()
    {
        // Awake runs before the first OnEnable, which needs cam.
        cam = knight.GetComponent<CameraController>();
        clickAction.performed += Click;
        clickAction.Enable();
        scrollAction.performed += Scroll;
        scrollAction.Enable();
    }

    private void OnEnable()
    {
        cam.SetCameraView();
        clickAction.Enable();
        scrollAction.Enable();
    }

    private void OnDisable()
    {
        clickAction.Disable();
        scrollAction.Disable();
    }

    private void OnDestroy()
    {
        clickAction.performed -= Click;
        scrollAction.performed -= Scroll;
    }

    public void Click(InputAction.CallbackContext context)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Only hits within 100 units count; a miss, or a hit without an ArmourPiece, keeps the
        // current highlight.
        if(Physics.Raycast(ray, out RaycastHit hit, 100))
        {
            if (hit.transform.TryGetComponent<ArmourPiece>(out ArmourPiece piece))
            {
                HighlightPiece(piece);
            }            
        }
    }

    void HighlightPiece(ArmourPiece piece)
    {
        // Clearing the previous piece first keeps at most one piece highlighted.
        if(highlightedPiece != null)
        {
            highlightedPiece.ClearHighlight();
        }
        piece.Highlight();
        highlightedPiece = piece;
    }

    public void Scroll(InputAction.CallbackContext context)
    {
        this.cam.ScrollCamera(context.ReadValue<float>());
    }

    public void OnDiscardClicked()
    {
        // Discarding restores the knight's snapshot before leaving the screen.
        knight.ReloadSnapshot();
        GoToMain();
    }

    public void GoToMain()
    {
        mainMenu.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }
}
