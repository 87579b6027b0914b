/*
 * Plays the game's background music and sound effects from one scene object, reached through
 * Instance. Music runs as an endless coroutine that picks a random battle track, fades it in, and
 * fades it out over the last five seconds before choosing the next. Each effect method maps a game
 * event, weapon type or monster family to a clip and hands it to PlaySound, which takes the first
 * idle source from a pool. The on/off flags are read from PlayerPrefs in Awake and written back
 * whenever either property is set.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using static AlvoRo.BusinessLogic.Monster;
using static AlvoRo.BusinessLogic.Weapon;


namespace AlvoRo.Client
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Full music volume: the fade-in target and the level set when music is switched on.
        /// </summary>
        public const float MaxMusicVolume = 0.3f;

        /// <summary>
        /// Set in Awake, so it holds the most recently awakened instance and is null before any
        /// Awake runs.
        /// </summary>
        public static SoundManager Instance { get; private set; }

        /// <summary>
        /// Static, so these flags are shared by every instance; Load fills them and the IsSoundOn
        /// and IsMusicOn setters change them.
        /// </summary>
        private static bool isMusicOn;
        private static bool isSoundOn;

        [SerializeField] private AudioSource musicSource;
        /// <summary>
        /// Pool for effects; it must hold at least one source, since GetFreeSoundSource falls back
        /// to the first.
        /// </summary>
        [SerializeField] private AudioSource[] soundSources;
        [SerializeField] private AudioClip buttonTapClip;
        /// <summary>
        /// Each clip array is indexed with Random.Range(0, Length), whose upper bound is exclusive,
        /// so every entry can be picked; an empty array would make that index fail.
        /// </summary>
        [SerializeField] private AudioClip[] battleOstClips;
        [SerializeField] private AudioClip slotRotateClip;
        [SerializeField] private AudioClip slotSelectedClip;
        [SerializeField] private AudioClip spinClip;
        [SerializeField] private AudioClip upgradeClip;
        [SerializeField] private AudioClip goldboxOpenClip;
        [SerializeField] private AudioClip cardTouchedClip;
        [SerializeField] private AudioClip goldcardTouchedClip;
        [SerializeField] private AudioClip useMedkitClip;
        [SerializeField] private AudioClip swapWeaponClip;
        [SerializeField] private AudioClip reloadWeaponClip;
        [SerializeField] private AudioClip critAttackClip;
        [SerializeField] private AudioClip emptyAttackClip;
        [SerializeField] private AudioClip missAttackClip;
        [SerializeField] private AudioClip[] searchItemClips;
        [SerializeField] private AudioClip[] moneyGainClips;
        [SerializeField] private AudioClip[] zombieDeadClips;
        [SerializeField] private AudioClip[] ghoulDeadClips;
        [SerializeField] private AudioClip[] spiderDeadClips;
        [SerializeField] private AudioClip[] ghostDeadClips;
        [SerializeField] private AudioClip[] golemDeadClips;
        [SerializeField] private AudioClip[] cyborgDeadClips;
        [SerializeField] private AudioClip[] axeAttackClips;
        [SerializeField] private AudioClip bfgAttackClip;
        [SerializeField] private AudioClip chainsawAttackClip;
        [SerializeField] private AudioClip pistolAttackClip;
        [SerializeField] private AudioClip chaingunAttackClip;
        [SerializeField] private AudioClip rifleAttackClip;
        [SerializeField] private AudioClip shotgunAttackClip;
        [SerializeField] private AudioClip plasmagunAttackClip;
        [SerializeField] private AudioClip rocketLauncherAttackClip;
        [SerializeField] private AudioClip sniperRifleAttackClip;
        [SerializeField] private AudioClip gameOverClip;
        [SerializeField] private AudioClip levelCompleteClip;
        [SerializeField] private AudioClip perkActiveClip;
        [SerializeField] private AudioClip shipUpgradeClip;
        [SerializeField] private AudioClip shipSearchClip;
        [SerializeField] private AudioClip boxAttackClip;
        [SerializeField] private AudioClip questCompleteClip;

        public bool IsSoundOn
        {
            get { return isSoundOn; }
            set
            {
                isSoundOn = value;
                // Save writes both flags, not just this one.
                Save();
            }
        }

        public bool IsMusicOn
        {
            get { return isMusicOn; }
            set
            {
                isMusicOn = value;
                // Switching on sets full volume at once and resumes playback; switching off mutes
                // and pauses, and either choice is saved.
                musicSource.volume = isMusicOn ? MaxMusicVolume : 0f;
                if (isMusicOn)
                {
                    musicSource.Play();
                }
                else
                {
                    musicSource.Pause();
                }
                Save();
            }
        }

        void Awake()
        {
            // Registers the singleton and restores the saved flags before anything plays.
            Instance = this;
            Init();
        }

        public void Init()
        {
            Load();
        }

        public void PlayMusic()
        {
            // Each call starts another looping coroutine on the same musicSource; nothing here
            // stops an earlier one.
            StartCoroutine(ProcessPlayMusic());
        }

        private IEnumerator ProcessPlayMusic()
        {
            // Never ends; each pass plays one randomly chosen track.
            while (true)
            {
                if (isMusicOn)
                {
                    // The fade is started but not awaited, so the volume climbs from its current
                    // level toward 0.3 over the first five seconds while the track plays.
                    musicSource.DOFade(MaxMusicVolume, 5f);
                }
                else
                {
                    // With music off this sets volume to 0; the track below is still started, just
                    // silently.
                    musicSource.volume = IsMusicOn ? MaxMusicVolume : 0f;
                }
                musicSource.clip = battleOstClips[UnityEngine.Random.Range(0, battleOstClips.Length)];
                musicSource.Play();
                // Polls until five seconds remain: for a 120-second clip the loop exits once time
                // passes 115. A clip shorter than five seconds skips the wait entirely.
                while (musicSource.time + 5f < musicSource.clip.length)
                {
                    float waitTime = 0.1f;
                    var startTime = DateTime.Now;
                    // Waits about 0.1 s of wall-clock time by yielding one physics step at a time,
                    // so each poll may span several fixed updates.
                    while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
                // With music on, fade out over the final five seconds and wait for it before the
                // next pick; with music off the loop goes straight to a new track.
                if (IsMusicOn)
                {
                    Tweener tween = musicSource.DOFade(0f, 5f);
                    yield return tween.WaitForCompletion();
                }
            }
        }

        public void StopMusic()
        {
            // Stops the current clip only; the ProcessPlayMusic coroutine is not stopped here.
            musicSource.Stop();
        }

        public void ButtonClick()
        {
            PlaySound(buttonTapClip);
        }

        public void Spin()
        {
            PlaySound(spinClip);
        }

        public void QuestComplete()
        {
            PlaySound(questCompleteClip);
        }

        public void GoldboxOpen()
        {
            PlaySound(goldboxOpenClip);
        }

        public void SearchItem()
        {
            PlaySound(searchItemClips[UnityEngine.Random.Range(0, searchItemClips.Length)]);
        }

        public void BoxAttack()
        {
            PlaySound(boxAttackClip);
        }

        public void GameOver()
        {
            PlaySound(gameOverClip);
        }

        public void LevelComplete()
        {
            PlaySound(levelCompleteClip);
        }

        public void UseMedkit()
        {
            PlaySound(useMedkitClip);
        }

        public void WeaponAttack(WpType weaponType)
        {
            // Axe types share a random pick from axeAttackClips; every other listed family uses
            // one clip for all of its tiers, and any type not listed falls to default and plays
            // nothing.
            switch (weaponType)
            {
                case WpType.ScoutAxe:
                case WpType.DeltaScoutAxe:
                case WpType.TrooperAxe:
                case WpType.CommandosAxe:
                case WpType.HellStrikerAxe:
                case WpType.MedicAxe:
                case WpType.SniperAxe:
                case WpType.DeltasquadAxe:
                    PlaySound(axeAttackClips[UnityEngine.Random.Range(0, axeAttackClips.Length)]);
                    break;
                case WpType.Chainsaw1:
                case WpType.Chainsaw2:
                case WpType.Chainsaw3:
                case WpType.Chainsaw4:
                    PlaySound(chainsawAttackClip);
                    break;
                case WpType.Pistol1:
                case WpType.Pistol2:
                case WpType.Pistol3:
                case WpType.Pistol4:
                    PlaySound(pistolAttackClip);
                    break;
                case WpType.Shotgun1:
                case WpType.Shotgun2:
                case WpType.Shotgun3:
                case WpType.Shotgun4:
                    PlaySound(shotgunAttackClip);
                    break;
                case WpType.Rifle1:
                case WpType.Rifle2:
                case WpType.Rifle3:
                case WpType.Rifle4:
                    PlaySound(rifleAttackClip);
                    break;
                case WpType.Plasmagun1:
                case WpType.Plasmagun2:
                case WpType.Plasmagun3:
                case WpType.Plasmagun4:
                    PlaySound(plasmagunAttackClip);
                    break;
                case WpType.Chaingun1:
                case WpType.Chaingun2:
                case WpType.Chaingun3:
                case WpType.Chaingun4:
                case WpType.CyborgChaingun:
                    PlaySound(chaingunAttackClip);
                    break;
                case WpType.RocketLauncher1:
                case WpType.RocketLauncher2:
                case WpType.RocketLauncher3:
                case WpType.RocketLauncher4:
                    PlaySound(rocketLauncherAttackClip);
                    break;
                case WpType.Bfg1:
                case WpType.Bfg2:
                case WpType.Bfg3:
                case WpType.Bfg4:
                    PlaySound(bfgAttackClip);
                    break;
                case WpType.SniperRifle1:
                case WpType.SniperRifle2:
                case WpType.SniperRifle3:
                case WpType.SniperRifle4:
                    PlaySound(sniperRifleAttackClip);
                    break;
                default:
                    break;
            }
        }

        public void SwapWeapon()
        {
            PlaySound(swapWeaponClip);
        }

        public void ReloadWeapon()
        {
            PlaySound(reloadWeaponClip);
        }

        public void Upgrade()
        {
            PlaySound(upgradeClip);
        }

        public void UpgradeSpaceship()
        {
            PlaySound(shipUpgradeClip);
        }

        public void SearchSpaceship()
        {
            PlaySound(shipSearchClip);
        }

        public void ActivePerk()
        {
            PlaySound(perkActiveClip);
        }

        public void MissAttack()
        {
            PlaySound(missAttackClip);
        }

        public void CritAttack()
        {
            PlaySound(critAttackClip);
        }

        public void EmptyAttack()
        {
            PlaySound(emptyAttackClip);
        }

        public void CardTouched()
        {
            PlaySound(cardTouchedClip);
        }

        public void MonsterDead(MnFamily monsterFamily)
        {
            // Each family draws a random clip from its own array; a family not listed plays
            // nothing.
            switch (monsterFamily)
            {
                case MnFamily.Ghouls:
                    PlaySound(ghoulDeadClips[UnityEngine.Random.Range(0, ghoulDeadClips.Length)]);
                    break;
                case MnFamily.Ghosts:
                    PlaySound(ghostDeadClips[UnityEngine.Random.Range(0, ghostDeadClips.Length)]);
                    break;
                case MnFamily.Spiders:
                    PlaySound(spiderDeadClips[UnityEngine.Random.Range(0, spiderDeadClips.Length)]);
                    break;
                case MnFamily.Golems:
                    PlaySound(golemDeadClips[UnityEngine.Random.Range(0, golemDeadClips.Length)]);
                    break;
                case MnFamily.Zombies:
                    PlaySound(zombieDeadClips[UnityEngine.Random.Range(0, zombieDeadClips.Length)]);
                    break;
                case MnFamily.Cyborgs:
                    PlaySound(cyborgDeadClips[UnityEngine.Random.Range(0, cyborgDeadClips.Length)]);
                    break;
                default:
                    break;
            }            
        }            

        public void GoldcardTouched()
        {
            // Played at half the default volume of 1.
            PlaySound(goldcardTouchedClip, 0.5f);
        }

        public void SlotSelected()
        {
            PlaySound(slotSelectedClip);
        }
        
        public void SlotRotate(float duration)
        {
            // The sound flag is checked only here, so turning sound off mid-spin does not end the
            // loop.
            if (IsSoundOn)
            {
                StartCoroutine(ProcessSlotRotate(duration));
            }
        }

        /// <summary>
        /// Holds one source for the whole spin and restarts slotRotateClip at volume 0.5 on any
        /// frame it finds that source idle, until duration seconds of fixed time have passed. The
        /// last play is not cut off, so the sound may run a little past duration.
        /// </summary>
        private IEnumerator ProcessSlotRotate(float duration)
        {
            float startTime = Time.fixedTime;
            AudioSource source = GetFreeSoundSource();
            while (Time.fixedTime - startTime <= duration)
            {
                if (!source.isPlaying)
                {
                    source.volume = 0.5f;
                    source.clip = slotRotateClip;
                    source.Play();
                }
                yield return null;
            }
        }

        public void MoneyGain()
        {
            if (IsSoundOn)
            {
                StartCoroutine(ProcessMoneyGain());
            }
        }

        private IEnumerator ProcessMoneyGain()
        {
            // Plays nine random coin clips back to back, each wait matching the length of the clip
            // just played; PlaySound rechecks the flag, so switching sound off mid-sequence
            // silences the rest.
            for (int i = 0; i < 9; i++)
            {
                var clip = moneyGainClips[UnityEngine.Random.Range(0, moneyGainClips.Length)];
                PlaySound(clip);
                yield return new WaitForSeconds(clip.length);
            }
        }

        private void PlaySound(AudioClip clip, float volume = 1f)
        {
            if (IsSoundOn)
            {
                AudioSource source = GetFreeSoundSource();
                source.clip = clip;
                // Volume is set on every play because a pooled source keeps whatever its last
                // sound left, such as 0.5 from the slot spin or gold card.
                source.volume = volume;
                source.Play();
            }
        }

        private AudioSource GetFreeSoundSource()
        {
            // Returns the first source that is not playing; when all are busy it returns source 0,
            // so the new sound cuts off whatever that source was playing.
            foreach (var source in soundSources)
            {
                if (!source.isPlaying)
                {
                    return source;
                }
            }
            return soundSources[0];
        }

        void Save()
        {
            // Each flag is stored as 1 or 0 under its own key.
            PlayerPrefs.SetInt("SoundManager.isSound", (IsSoundOn ? 1 : 0));
            PlayerPrefs.SetInt("SoundManager.isMusic", (IsMusicOn ? 1 : 0));
        }

        void Load()
        {
            // A missing key reads as 1, so both flags start on at first launch. Only the fields
            // are set; musicSource volume stays as it is until IsMusicOn is set or the music loop
            // runs.
            isSoundOn = (PlayerPrefs.GetInt("SoundManager.isSound", 1) == 1 ? true : false);
            isMusicOn = (PlayerPrefs.GetInt("SoundManager.isMusic", 1) == 1 ? true : false);
        }
    }
}
