using UnityEngine;

namespace SkeegMainMenu;

/// <summary>
/// Spins its object about the Y axis at eegspinning degrees per second, scaled by frame time so the
/// speed does not depend on frame rate.
/// </summary>
public class EegSpinner : MonoBehaviour
{
    public float eegspinning = -90f;
    private void Update()
    {
        transform.Rotate(new Vector3(0f, eegspinning * Time.deltaTime, 0f));
    }
}
