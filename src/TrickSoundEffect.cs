/*
 * Plays a sound on its own audio source when a player starts a trick, picking the first config
 * whose direction mask, category and subcategory all match. While enabled, it listens to static
 * events from Player, PlayerManager and SoundManager, and it unsubscribes from them on disable. A
 * failed trick, a removed player or a global SFX stop cuts the sound off. The handlers rely on the
 * source created in Awake, which Unity runs before OnEnable.
 */
using UnityEngine;

public class TrickSoundEffect : MonoBehaviour
{
    [System.Serializable]
    public class TrickConfig
    {
        public string playerCategory;
        public string playerSubcategory;

        /// <summary>
        /// Bit n set means trick direction n matches, as tested with the shift in OnTrickStarted.
        /// </summary>
        public Player.TrickDirectionMask trickDirectionMask;
        public Sound[] sounds;

        /// <summary>
        /// Multiplier on the source's volume as it was created in Awake, not on the volume left by
        /// the previous trick.
        /// </summary>
        public float volume = 1.0f;
    }

    public AudioSourceSettings audioSourceSettings;

    public TrickConfig[] trickConfigs;

    private AudioSource m_audio;
    /// <summary>
    /// Volume taken from the settings in Awake, kept so that per-config multipliers never compound.
    /// </summary>
    private float m_originalVolume = 1.0f;

    private void PlaySound(Sound soundInstance)
    {
		m_audio.clip = soundInstance.clip;
        m_audio.Play();
    }

    private void PlayRandomSound(Sound[] sounds)
    {
        if (sounds.Length > 0)
        {
            PlaySound(sounds[Random.Range(0, sounds.Length)]);
        }
    }

    public void StopSound()
    {
        m_audio.Stop();
    }

    void OnStopSFX()
    {
        StopSound();
    }

    void OnTrickStarted(Player player, Player.Trick trick)
    {
        for (int index = 0; index < trickConfigs.Length; index++)
        {
            TrickConfig config = trickConfigs[index];
            
            // Example: direction 2 gives 1 << 2 = 4, so it matches only when bit 2 (value 4) is
            // set in the config's mask.
            bool isMaskMatch = ((1 << (int)trick.direction) & (int)config.trickDirectionMask) != 0;
            // An empty category or subcategory acts as a wildcard.
            bool isCategoryMatch = string.IsNullOrEmpty(config.playerCategory) || config.playerCategory == player.category;
            bool isSubcategoryMatch = string.IsNullOrEmpty(config.playerSubcategory) || config.playerSubcategory == player.subCategory;

            if (isMaskMatch && isCategoryMatch && isSubcategoryMatch)
            {
                m_audio.volume = m_originalVolume * config.volume;

                PlayRandomSound(config.sounds);
                // Config order is priority, so only the first match is used. With no match the
                // current sound keeps playing. A match with no sounds still changes the volume.
                break;
            }
        }        
    }

    void OnTrickFinished(Player player, Player.Trick trick, bool success)
    {
        if (!success)
        {
            StopSound();
        }
    }

    void OnPlayerRemoved(Player player)
    {
        StopSound();
    }

    void Awake()
    {
        m_audio = audioSourceSettings.CreateSource(gameObject);
        m_originalVolume = m_audio.volume;
        m_audio.gameObject.AddComponent<PlayerFollower>();
    }

    void OnEnable()
    {
        SoundManager.StopSFX += OnStopSFX;
        Player.TrickStarted += OnTrickStarted;
        Player.TrickFinished += OnTrickFinished;
        PlayerManager.PlayerRemoved += OnPlayerRemoved;
    }

    void OnDisable()
    {
        // Stops before unsubscribing so that no trick sound outlives the handlers that would stop
        // it.
        StopSound();

        SoundManager.StopSFX -= OnStopSFX;
        Player.TrickStarted -= OnTrickStarted;
        Player.TrickFinished -= OnTrickFinished;
        PlayerManager.PlayerRemoved -= OnPlayerRemoved;
    }
}
