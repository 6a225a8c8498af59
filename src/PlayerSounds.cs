/*
 * Chooses and plays footstep, jump and landing sounds through SonigonPlayerSounds. Step and Land
 * pick a surface id the same way: the fixed id 4 when the left foot is at or below the map's water
 * height at its position; otherwise, for a collider on layer 12 that has a terrain-to-texture
 * component, the terrain layer at the first contact point; and otherwise the collider's tag. Each
 * sound also receives the collision's relative speed, and steps pass whether the input handler
 * reports sprinting.
 */
using UnityEngine;
using Sonigon;
public class PlayerSounds : MonoBehaviour
{
    private InputHandler inputHandler;
    private SonigonPlayerSounds sonigonPlayerSounds;
    public Transform transformFootLeft;
    private void Awake()
    {
        FindComponents();
    }
    private void FindComponents()
    {
        inputHandler = GetComponent<InputHandler>();
        // Inactive children are included, so a disabled sound object is still found.
        sonigonPlayerSounds = GetComponentInChildren<SonigonPlayerSounds>(true);
    }

    /// <summary>
    /// Returns silently when no SonigonPlayerSounds was found.
    /// </summary>
    public void Step(Collision collision)
    {
        if (sonigonPlayerSounds == null)
        {
            return;
        }
        // Only the left foot is tested against the water height.
        if (transformFootLeft.position.y <= MapSettings.GetCurrentWaterHeight(transformFootLeft.position))
        {
            sonigonPlayerSounds.PlayStep(4, collision.relativeVelocity.magnitude, inputHandler.isSpringting);
        }
        else
        {
        
        if (collision.gameObject.layer == 12)
        {
            SonigonTerrainToTextureName nametoio = collision.gameObject.GetComponent<SonigonTerrainToTextureName>();
            if (nametoio != null)
            {
                sonigonPlayerSounds.PlayStep(SonigonStaticTagConversion.TerrainLayerNameToTagInt(nametoio.GetTerrainLayerNamePosition(collision.contacts[0].point)), collision.relativeVelocity.magnitude, inputHandler.isSpringting);
            // Returning here keeps the tag-based step from playing as well.
            return;
            }
        }
            sonigonPlayerSounds.PlayStep(SonigonStaticTagConversion.TagNameToTagInt(collision.collider.tag), collision.relativeVelocity.magnitude, inputHandler.isSpringting);
        }

    }

    public void Jump()
    {
        if (sonigonPlayerSounds == null)
        {
            return;
        }
        sonigonPlayerSounds.PlayJump();
    }

    /// <summary>
    /// Same surface choice as Step, without the sprint flag.
    /// </summary>
    public void Land(Collision collision)
    {
        if (this.sonigonPlayerSounds == null)
        {
            return;
        }
        if (transformFootLeft.position.y <= MapSettings.GetCurrentWaterHeight(transformFootLeft.position))
        {
            sonigonPlayerSounds.PlayLand(4, collision.relativeVelocity.magnitude);
        }
        else
        {

            if (collision.gameObject.layer == 12)
            {
                SonigonTerrainToTextureName nametoio = collision.gameObject.GetComponent<SonigonTerrainToTextureName>();
                if (nametoio != null)
                {
                    sonigonPlayerSounds.PlayLand(SonigonStaticTagConversion.TerrainLayerNameToTagInt(nametoio.GetTerrainLayerNamePosition(collision.contacts[0].point)), collision.relativeVelocity.magnitude);
                    return;
                }
            }

            sonigonPlayerSounds.PlayLand(SonigonStaticTagConversion.TagNameToTagInt(collision.collider.tag), collision.relativeVelocity.magnitude);
        }
    }
}
