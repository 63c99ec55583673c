/*
 * Mounts the local player on a vehicle loaded from "Players/" plus playerReferenceName. The
 * vehicle keeps the player's position and clamped pitch, and forward speed is topped up to
 * minSpeed.
 */
using UnityEngine;

public class Powerup_PocketMount : Powerup
{	
    public string   playerReferenceName;
    public bool     startIgnited;
    public float    minSpeed    =   10.0f; // player's current speed must be at least this else they are boosted
    public float    minPitch    =  -60.0f; // the pitch can't be lower than this
    public float    maxPitch    =   60.0f; // the pitch can't be higher than this
    //-------------
    private void OnEnable()
    {
        Player player = Player.Instance;

        Vector3 eulerAngles = player.transform.eulerAngles;
        // Unity reports z between 0 and 360, so values above 180 are negative pitches. With
        // minPitch -60, z = 250 (that is -110) becomes 300 (-60), while z = 80 becomes 60 through
        // the other branch.
        if(eulerAngles.z > 180.0f)
        {
            eulerAngles.z = Mathf.Max(eulerAngles.z, 360.0f + minPitch);
        }
        else
        {
            eulerAngles.z = Mathf.Min(eulerAngles.z, maxPitch);
        }
        // Only the z pitch is kept; x and y are zeroed.
        eulerAngles.x = 0.0f;
        eulerAngles.y = 0.0f;
        Quaternion newRotation = Quaternion.Euler(eulerAngles);

        Vector2 velocityBoost = Vector3.zero;
        if(minSpeed > 0.0f)
        {
            Vector3 direction = newRotation * Vector3.right;
            // Speed is measured along the new facing. With minSpeed 10 and a forward component of
            // 4, a boost of 6 on x is passed to Mount; a speed of 12 gives no boost.
            float speed = Vector3.Dot(direction, player.Actor.Velocity);
            if(speed < minSpeed)
            {
                velocityBoost.x = minSpeed - speed;
            }
        }

        PlayerReference playerReference = AssetManager.LoadAsset<PlayerReference>("Players/" + playerReferenceName);
        if(playerReference)
        {
            player.Mount(playerReference.playerPrefab, player.transform.position, newRotation, startIgnited, velocityBoost);
            AssetManager.UnloadAsset<PlayerReference>(playerReference);
        }

    }

    //-------------
    void OnDestroy()
    {
    }
}
