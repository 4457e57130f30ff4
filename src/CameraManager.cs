using UnityEngine;
using DG.Tweening;

/// <summary>
/// The camera rig: follows the players from height above and distance behind them, shakes the
/// camera when the screen-shake option is on, and zooms in on a point at the end of a level.
/// </summary>
public class CameraManager : MonoBehaviour
{
    static CameraManager _instance;

    public Transform cameraManager;
    public Transform shakeTransform;
    public Behaviour ppBehaviour;
    public float followSpeed = 5f;
    public float rotateSpeed = 3f;
    public float height = 10f;
    public float distance = 7f;
    public float shakeDecay = 1.5f;
    public bool screenshakeenabled = true;

    float shakeAmount;
    bool shaken;
    Vector3 shakeRestPosition;

    public static CameraManager instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<CameraManager>();
            return _instance;
        }
    }

    void Awake()
    {
        if (cameraManager == null) cameraManager = transform;
        if (shakeTransform == null && Camera.main != null) shakeTransform = Camera.main.transform;
        if (shakeTransform != null) shakeRestPosition = shakeTransform.localPosition;
        screenshakeenabled = SaveManager.GetInt("screenshake", 1) == 1;
    }

    void LateUpdate()
    {
        if (PlayerController.Players.Count > 0 && GameManager.instance.gameState == GameState.Running)
        {
            Vector3 center = Vector3.zero;
            foreach (PlayerController player in PlayerController.Players) center += player.transform.position;
            center /= PlayerController.Players.Count;

            Vector3 desired = center + new Vector3(0, height, -distance);
            cameraManager.position = Vector3.Lerp(cameraManager.position, desired, Mathf.Clamp01(followSpeed * Time.deltaTime));
            Quaternion look = Quaternion.LookRotation(center - desired);
            cameraManager.rotation = Quaternion.Slerp(cameraManager.rotation, look, Mathf.Clamp01(rotateSpeed * Time.deltaTime));
        }

        // Each shake moves the camera by its amount before it decays, so even a short one is seen;
        // the frame after the amount is spent puts the camera back at rest.
        if (shakeTransform != null && shakeAmount > 0)
        {
            shakeTransform.localPosition = shakeRestPosition + Random.insideUnitSphere * shakeAmount;
            shakeAmount = Mathf.Max(0, shakeAmount - shakeDecay * Time.deltaTime);
            shaken = true;
        }
        else if (shaken)
        {
            shakeTransform.localPosition = shakeRestPosition;
            shaken = false;
        }
    }

    public void doShake(float amount)
    {
        if (!screenshakeenabled) return;
        shakeAmount = Mathf.Max(shakeAmount, amount);
    }

    public void ForceStopShake()
    {
        shakeAmount = 0;
        if (shakeTransform != null) shakeTransform.localPosition = shakeRestPosition;
    }

    /// <summary>
    /// Glides the rig toward the point, ending amount units away from it along the follow offset.
    /// </summary>
    public void ZoomIn(Vector3 position, float amount)
    {
        Vector3 offset = new Vector3(0, height, -distance).normalized * amount;
        cameraManager.DOKill();
        cameraManager.DOMove(position + offset, 0.5f).SetEase(Ease.OutQuad).SetUpdate(UpdateType.Late, true);
    }
}
