/*
 * Exposes the most recently awakened shooting range manager globally and forwards camera and
 * settings calls to its demo field.
 */
using UnityEngine;

public class ShootingRangeManager : MonoBehaviour
{
    public static ShootingRangeManager Instance;

    public DemoField3D shootingRange;

    void Awake() {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static void SetCamera() {
        Instance.shootingRange.SetGalleryCamera();
    }

    public static void OnSettingsUpdated() {
        Instance.shootingRange.UpdateArcherSettings();
    }
}
