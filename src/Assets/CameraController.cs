/*
 * Orbits the main camera around this object's position. SetCameraView makes the camera a child of
 * this object and places it cameraDistance to the world right of it, facing it. It then applies
 * the initial horizontal and vertical angles. Later Rotate calls turn it about world up or about
 * the camera's own right axis, and ScrollCamera moves it along its view direction between the min
 * and max distances.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    public float cameraDistance = 6f;
    public float minCameraDistance = 3f;
    public float maxCameraDistance = 10f;

    public Vector3 initialDirection = Vector3.right;

    public float cameraRotationSpeed = 30f;
    public float cameraZoomSpeed = 1f;

    public int initialHorizontalRotation;
    public int initialVerticalRotation;

    public void SetCameraView()
    {
        Camera.main.transform.parent = transform;
        Camera.main.transform.position = transform.position + Vector3.right * cameraDistance;
        Camera.main.transform.LookAt(transform.position);

        RotateCamera(initialHorizontalRotation, Vector3.up);
        // The vertical turn uses the camera's right axis after the horizontal turn has moved it,
        // so swapping these two calls gives a different view. The minus sign matches the sign
        // RotateDown uses.
        RotateCamera(-initialVerticalRotation, Camera.main.transform.right);
    }

    public void RotateCamera(float degrees, Vector3 axis)
    {
        Camera.main.transform.RotateAround(transform.position, axis, degrees);
    }

    public void RotateLeft()
    {
        RotateLeft(cameraRotationSpeed);
    }
    public void RotateLeft(float degrees)
    {
        RotateCamera(degrees, Vector3.up);
    }

    public void RotateRight()
    {
        RotateRight(cameraRotationSpeed);
    }
    public void RotateRight(float degrees)
    {
        RotateCamera(-degrees, Vector3.up);
    }

    public void RotateUp()
    {
        RotateCamera(cameraRotationSpeed, Camera.main.transform.right);
    }

    public void RotateDown()
    {
        RotateCamera(-cameraRotationSpeed, Camera.main.transform.right);
    }

    public void LookAt(Vector3 target)
    {
        Camera.main.transform.LookAt(target);
    }

    public void ScrollCamera(float value)
    {
        float cameraSeperation = (Camera.main.transform.position - transform.position).magnitude;
        if (value > 0 && cameraSeperation > minCameraDistance)
        {
            // Only the sign of value is used. Each call moves at most one unit and never past the
            // limit: a separation of 3.4 with a minimum of 3 moves 0.4. Moving along forward
            // reaches the centre only while the camera still faces it.
            float delta = Mathf.Clamp(cameraSeperation - minCameraDistance, 0f, 1f);
            Camera.main.transform.position += Camera.main.transform.forward * delta;
        }
        else if (value < 0 && cameraSeperation < maxCameraDistance)
        {
            // With a maximum of 10 and a separation of 9.5, this moves back 0.5; at larger gaps
            // the step is 1.
            float delta = Mathf.Clamp(maxCameraDistance - cameraSeperation, 0f, 1f);
            Camera.main.transform.position -= Camera.main.transform.forward * delta;
        }
    }
}
