/*
 * Blinks the player and weapon sprites on and off every blickTime seconds while enabled. Close
 * stops the blinking and sets both sprites visible, since a toggle may have left them hidden.
 */
using UnityEngine;

public class ImmortalAnim : MonoBehaviour
{
    public float blickTime = 0.2f;

    private float currentTime = 0;

    [SerializeField]
    private SpriteRenderer playerSprite;
    [SerializeField]
    private SpriteRenderer weaponSprite;
    
    void Update()
    {
        currentTime += Time.deltaTime;

        if(currentTime > blickTime)
        {
            currentTime = 0;

            playerSprite.enabled = !playerSprite.enabled;
            weaponSprite.enabled = !weaponSprite.enabled;
        }
    }

    public void Close()
    {
        playerSprite.enabled = true;
        weaponSprite.enabled = true;
        enabled = false;
    }
}
