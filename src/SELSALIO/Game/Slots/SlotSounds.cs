/*
 * Plays the game's sound effects through three AudioSources: source for one-shot effects,
 * sourceFade for a single clip that can fade out, and sourceDoubleLoop for a looping track whose
 * volume steps up. Every start of playback goes through isOn(), so nothing new starts while
 * game.isSound() is false, though stopping still works. Update() fades sourceFade whenever
 * m_clipFade is set; playWin(num, true) sets it at once, and fadeReelSpin() sets it later for a
 * spin clip loaded by playReelSpin(). Several play methods return the clip length so callers can
 * wait for it.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
    public class SlotSounds : MonoBehaviour
    {
        public AudioSource source;

        public AudioSource sourceFade;

        public AudioSource sourceDoubleLoop;

        public AudioClip bet;

        public AudioClip bet_max;

        public AudioClip bonus_attempt;

        public AudioClip bonus_end;

        public AudioClip bonus_loop;

        public AudioClip bonus_win;

        public AudioClip bonus_lose;

        public AudioClip bonus_in;

        public AudioClip bonus_attempt_win;

        public AudioClip bonus_attempt_empty;

        public AudioClip click;

        public AudioClip double_loop;

        public AudioClip double_lose;

        public AudioClip double_win;

        public AudioClip free_spin;

        public AudioClip free_spin_in;

        public AudioClip free_spin_stop;

        public AudioClip line_priz;

        public AudioClip line_select;

        public AudioClip line_bonus;

        public AudioClip line_win;

        /// <summary>
        /// Chosen by playReelBonusStop(num) for num 1 to 3.
        /// </summary>
        public AudioClip reel_bonusstop_1;
        public AudioClip reel_bonusstop_2;
        public AudioClip reel_bonusstop_3;

        /// <summary>
        /// Chosen by playReelScatterStop(num) for num 1 to 3.
        /// </summary>
        public AudioClip reel_scatterstop_1;
        public AudioClip reel_scatterstop_2;
        public AudioClip reel_scatterstop_3;

        public AudioClip reel_spin;

        /// <summary>
        /// Chosen by playReelSpin(num) for num 1 to 5.
        /// </summary>
        public AudioClip reel_spin_1;
        public AudioClip reel_spin_2;
        public AudioClip reel_spin_3;
        public AudioClip reel_spin_4;
        public AudioClip reel_spin_5;
        public AudioClip reel_stop;

        /// <summary>
        /// Win clips chosen by playWin(num) for num 1 to 3.
        /// </summary>
        public AudioClip win_1;

        public AudioClip win_2;

        public AudioClip win_3;

        /// <summary>
        /// Clip whose length drives the fade in Update(); while it is null, sourceFade keeps the
        /// volume it was started with.
        /// </summary>
        protected AudioClip m_clipFade;

        void Start()
        {
        }

        protected bool isOn()
        {
            return game.isSound();
        }

        public void stop()
        {
            // Leaves sourceDoubleLoop playing; stopDoubleLoop() handles that one.
            source.Stop();
            sourceFade.Stop();
        }

        protected void playOneShot(AudioClip clip)
        {
            if (!isOn())
                return;
            source.PlayOneShot(clip);
        }

        protected void playDoubleLoop()
        {
            if (!isOn())
                return;
            sourceDoubleLoop.Play();
        }

        protected void playFade()
        {
            if (!isOn())
                return;
            // Each fade start resets the volume to 0.85, the value the Update() curve starts from.
            sourceFade.volume = 0.85f;
            sourceFade.Play();
        }

        public void playBet()
        {
            playOneShot(bet);
        }

        public void playBetMax()
        {
            playOneShot(bet_max);
        }

        public void playBonusAttempt()
        {
            playOneShot(bonus_attempt);
        }

        public void playBonusAttemptWin()
        {
            playOneShot(bonus_attempt_win);
        }

        public void playBonusAttemptLose()
        {
            playOneShot(bonus_attempt_empty);
        }

        public void playBonusEnd()
        {
            playOneShot(bonus_end);
        }

        public void playBonusLoop()
        {
            playOneShot(bonus_loop);
        }

        public void playBonusLose()
        {
            playOneShot(bonus_lose);
        }

        public void playBonusWin()
        {
            playOneShot(bonus_win);
        }

        public void playClick()
        {
            playOneShot(click);
        }

        public void playDoubleLoop(float volume)
        {
            // Clip, volume and looping are set even when sound is off, so a later
            // continueDoubleLoop() finds them in place.
            sourceDoubleLoop.clip = double_loop;
            sourceDoubleLoop.volume = volume;
            sourceDoubleLoop.loop = true;
            playDoubleLoop();
        }

        public void continueDoubleLoop(float delay = 0f)
        {
            if (!isOn())
                return;

            // With a delay the loop is stopped now and resumed by name through Invoke;
            // stopDoubleLoop() cancels that pending call.
            if (delay > 0f)
            {
                sourceDoubleLoop.Stop();
                Invoke("continueDoubleLoopLocal", delay);
                return;
            }
            continueDoubleLoopLocal();
        }
        
        protected void continueDoubleLoopLocal()
        {
            if (!isOn())
                return;

            // Without an earlier playDoubleLoop(volume) the track starts from 0.2, so the first
            // continue plays at 0.4; every call adds 0.2.
            if (sourceDoubleLoop.clip == null)
            {
                sourceDoubleLoop.clip = double_loop;
                sourceDoubleLoop.volume = 0.2f;
            }
            float v = sourceDoubleLoop.volume;
            sourceDoubleLoop.volume = v + 0.2f;
            sourceDoubleLoop.loop = true;
            playDoubleLoop();
        }

        public void stopDoubleLoop()
        {
            // Nothing to stop if no loop clip was ever assigned.
            if (sourceDoubleLoop.clip == null)
                return;

            // CancelInvoke() with no arguments drops every pending Invoke on this component,
            // including a delayed continue.
            CancelInvoke();
            sourceDoubleLoop.Stop();
        }

        public void playDoubleLose()
        {
            playOneShot(double_lose);
        }

        public float playDoubleWin()
        {
            // Returns 0 when there is no clip, so callers can use the result as a wait time either
            // way.
            if (double_win == null)
                return 0;
            playOneShot(double_win);
            return double_win.length;
        }

        public float playFreespin()
        {
            Debug.Log("playFreespin");
            playOneShot(free_spin);
            // The length is returned even when sound is off, so timing stays the same.
            return free_spin.length;
        }

        public float playFreespinIn()
        {
            playOneShot(free_spin_in);
            return free_spin_in.length;
        }

        public float freespinInLength()
        {
            return free_spin_in.length;
        }

        public void playFreespinStop()
        {
            // Falls back to reel_stop when no free spin stop clip is set or its length is zero.
            if (free_spin_stop != null && free_spin_stop.length > 0)    
            {
                playOneShot(free_spin_stop);
            }
            else
            {
                playOneShot(reel_stop);
            }
        }

        public void playLinePriz()
        {
            playOneShot(line_priz);
        }

        public void playLineSelect()
        {
            playOneShot(line_select);
        }

        public float playBonusIn()
        {
            playOneShot(bonus_in);
            return bonus_in.length;
        }

        public float bonusInLength()
        {
            return bonus_in.length;
        }

        public void playLineBonus()
        {
            // Falls back to line_win when no bonus line clip is set or its length is zero.
            if (line_bonus != null && line_bonus.length > 0)
            {
                playOneShot(line_bonus);
            } else
            {
                playOneShot(line_win);
            }
        }

        public void playLineWin()
        {
            playOneShot(line_win);
        }

        public void playReelStop()
        {
            playOneShot(reel_stop);
        }

        public void playWin(int num, bool fade = false)
        {
            if (!fade)
            {
                if (num == 1)
                    playOneShot(win_1);
                else if (num == 2)
                    playOneShot(win_2);
                else if (num == 3)
                    playOneShot(win_3);
            }
            else
            {
                // With fade on, a num outside 1 to 3 keeps the previous m_clipFade, and the source
                // is restarted with it anyway.
                if (num == 1)
                    m_clipFade = win_1;
                else if (num == 2)
                    m_clipFade = win_2;
                else if (num == 3)
                    m_clipFade = win_3;

                sourceFade.Stop();
                sourceFade.clip = m_clipFade;
                playFade();
            }
        }

        void Update()
        {
            if (sourceFade.isPlaying && m_clipFade != null)
            {
                // Volume is 0.85 minus the square root of the elapsed fraction: a quarter of the
                // way in it is 0.35, and it falls under 0.02 at about 69% of the clip, where
                // playback is cut.
                sourceFade.volume = 0.85f - Mathf.Sqrt(sourceFade.time / m_clipFade.length);
                if (sourceFade.volume < 0.02)
                {
                    sourceFade.Stop();
                }
            }
        }

        public void playReelBonusStop(int num)
        {
            if (num == 1)
                playOneShot(reel_bonusstop_1);
            else if (num == 2)
                playOneShot(reel_bonusstop_2);
            else if (num == 3)
                playOneShot(reel_bonusstop_3);
        }

        public void playReelScatterStop(int num)
        {
            if (num == 1)
                playOneShot(reel_scatterstop_1);
            else if (num == 2)
                playOneShot(reel_scatterstop_2);
            else if (num == 3)
                playOneShot(reel_scatterstop_3);
        }

        public void playReelSpin(int num = 1)
        {
            Debug.Log("playReelSpin num=" + num);

            // In autoplay the spin clip plays as a plain one-shot; otherwise it goes through
            // sourceFade so it can be faded later.
            if (game.isAutoplay())
            {
                if (num == 1)
                    playOneShot(reel_spin_1);
                else if (num == 2)
                    playOneShot(reel_spin_2);
                else if (num == 3)
                    playOneShot(reel_spin_3);
                else if (num == 4)
                    playOneShot(reel_spin_4);
                else if (num == 5)
                    playOneShot(reel_spin_5);
            }
            else
            {
                if (num == 1)
                    sourceFade.clip = reel_spin_1;
                else if (num == 2)
                    sourceFade.clip = reel_spin_2;
                else if (num == 3)
                    sourceFade.clip = reel_spin_3;
                else if (num == 4)
                    sourceFade.clip = reel_spin_4;
                else if (num == 5)
                    sourceFade.clip = reel_spin_5;

                // Renames the clip object itself so fadeReelSpin() can tell it from a win clip on
                // the same source; clearing m_clipFade keeps Update() from fading it yet.
                sourceFade.clip.name = "reel_spin";
                m_clipFade = null;
                playFade();
            }
        }

        public void fadeReelSpin()
        {
            // Starts the Update() fade only if sourceFade still holds the spin clip.
            if (sourceFade.clip && sourceFade.clip.name == "reel_spin")
                m_clipFade = sourceFade.clip;
        }
    }
}
