using UnityEngine;

namespace SkeegMainMenu;

/// <summary>
/// Spins its object about the Y axis at degreesPerSecond, scaled by frame time so the
/// speed does not depend on frame rate.
/// </summary>
public class EegSpinner : MonoBehaviour
{
    public float degreesPerSecond = -90f;
    private void Update()
    {
        transform.Rotate(new Vector3(0f, degreesPerSecond * Time.deltaTime, 0f));
    }
}
