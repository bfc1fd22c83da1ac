/*
 * Builds a music cue on one AudioSource from three clip groups, A, B and C, playing each group a
 * random number of times before moving to the next. Update counts time. After initialDelay it
 * calls InitAudio, and after that it calls InitAudio again each time timer reaches triggerTime,
 * which InitAudio sets to the length of the clip it has just started. InitAudio rolls the loop
 * counts and the starting group whenever newLoop is set, then plays one clip from the active group
 * and advances that group's counter. An optional fade-in ramps the first clip, and a transition
 * one-shot plays once per cycle.
 */
using UnityEngine;

[AddComponentMenu("Audio/Music Loop Sequencer")]
[RequireComponent(typeof(AudioSource))]
public class MusicLoopSequencer : MonoBehaviour {
    public AudioClip[] loopA;
    public AudioClip[] loopB;
    public AudioClip[] loopC;

    public int minLoopsA = 1;
    public int maxLoopsA = 1;

    public int minLoopsB = 1;
    public int maxLoopsB = 1;

    public int minLoopsC = 1;
    public int maxLoopsC = 1;

    public float transitionVolume = 1.0F;

    public AudioClip[] transitionOneShot;

    public AudioClip endCue;

    public bool playInSequence = true;

    public float initialDelay = 1f;
    public float initialFadeIn = 0.0F;

	private int numLoopsA = 1;
    private int numLoopsB = 1;
    private int numLoopsC = 1;

	private int loopACounter = 0;
    private int loopBCounter = 0;
    private int loopCCounter = 0;
    private bool newLoop = true;

    private bool loopAPlaying = false;
    private bool loopBPlaying = false;
    private bool loopCPlaying = false;
    internal bool endCuePlaying = false;

    /// <summary>
    /// Before the first clip starts, triggerTime is read only by the transition check. InitAudio
    /// replaces it with each clip's length.
    /// </summary>
    private float triggerTime = 5.0f;
    private float timer = 0.0F;
    private float fadeTimer = 0.0F;

    private bool delayFinished = false;
    private bool fadeFinished = false;
    private bool transitionPlayed = false;

    /// <summary>
    /// The first clip starts in Update once the delay has passed (on the first frame with no delay).
    /// </summary>
    void Start() {
        if (initialFadeIn <= 0)
            fadeFinished = true;
    }

    void Update() {       
        // The fade-in starts only after the delay and once the source is playing. It ramps volume
        // from 0 to 1 over initialFadeIn: with initialFadeIn 4 and fadeTimer 1, pctDone is 0.25.
        // The result is clamped to 0..1.
        if ((initialFadeIn > 0) && !fadeFinished && delayFinished && audio.isPlaying) {            
            fadeTimer += Time.deltaTime;

            if (initialFadeIn >= 0) {                
                float pctDone = 1 - ((initialFadeIn - fadeTimer) / initialFadeIn);
                audio.volume = Mathf.Clamp(1 * pctDone, 0, 1);
            }

            if (fadeTimer > initialFadeIn) {
                fadeFinished = true;
            }
        }


        // The transition one-shot plays once while the source is idle or its clip is due to end
        // this frame. It can play again only after a new cycle resets transitionPlayed.
        if ((!audio.isPlaying || timer + Time.deltaTime >= triggerTime) && delayFinished && fadeFinished && !transitionPlayed) {
            if (transitionOneShot != null) {
                if (transitionOneShot.Length > 0) {
                    transitionPlayed = true;
                    SoundManager.PlayOneShot(transitionOneShot[Random.Range(0, transitionOneShot.Length)], Camera.main.transform.position, transitionVolume);
                }
            }
        }

        // Until the delay ends, timer counts toward initialDelay. After that it counts toward
        // triggerTime, and InitAudio resets it to 0 on each call.
        if (!delayFinished) {
            timer += Time.deltaTime;
            if (timer >= initialDelay) {
                InitAudio();
                delayFinished = true;
            }
        }
        else {
            timer += Time.deltaTime;

            if (timer >= triggerTime) {
                // With endCuePlaying set, reaching triggerTime stops the source. Setting
                // triggerTime to 0 makes this branch run again on every later frame.
                if (endCuePlaying) {
                    audio.Stop();
                    triggerTime = 0.0F;
                } else {
                    InitAudio();
                }
            }
        }
    }

    private void InitAudio() {
        timer = 0.0F;

        if (newLoop) {          
            // Both bounds are included: min 1 and max 3 give 1, 2 or 3 plays.
            numLoopsA = Random.Range(minLoopsA, maxLoopsA + 1);
            numLoopsB = Random.Range(minLoopsB, maxLoopsB + 1);
            numLoopsC = Random.Range(minLoopsC, maxLoopsC + 1);
            newLoop = false;

            if (playInSequence) {
                loopAPlaying = true;
                loopBPlaying = false;
                loopCPlaying = false;
            } else {
                // The integer Random.Range excludes 3 and yields 0, 1 or 2, so 2 starts A, 1
                // starts B and 0 starts C, each with chance one third.
                int rnd1 = Random.Range(0, 3);
                if (rnd1 >= 2) {
                    loopAPlaying = true;
                    loopBPlaying = false;
                    loopCPlaying = false;
                } else if (rnd1 >= 1) {
                    loopAPlaying = false;
                    loopBPlaying = true;
                    loopCPlaying = false;
                } else {
                    loopAPlaying = false;
                    loopBPlaying = false;
                    loopCPlaying = true;
                }
            }

            loopACounter = 0;
            loopBCounter = 0;
            loopCCounter = 0;

            transitionPlayed = false;
        }

        // This branch plays a random transition one-shot at the main camera and then starts endCue
        // on the source.
        if (endCuePlaying) {
            if (transitionOneShot != null) {
                if (transitionOneShot.Length > 0) {
                    SoundManager.PlayOneShot(transitionOneShot[Random.Range(0, transitionOneShot.Length)], Camera.main.transform.position);
                }
            }

            audio.clip = endCue;
            SoundManager.PlayAudioSource(audio);
        }


        // If the active group is null or empty, no clip plays, and triggerTime keeps its previous
        // value.
        if (loopAPlaying) {
            if ((loopA != null) && (loopA.Length > 0)) {
                audio.clip = loopA[Random.Range(0, loopA.Length)];
                SoundManager.PlayAudioSource(audio);
                triggerTime = audio.clip.length;

                loopACounter++;

                // After numLoopsA plays, the sequence moves on to B if B has clips; otherwise
                // newLoop makes the next call roll a fresh cycle. For example, with numLoopsA 2
                // the counter reaches 2 on the second call and the switch happens there.
                if ((loopB != null) && (loopB.Length > 0) && (loopACounter >= numLoopsA)) {
                    loopAPlaying = false;
                    loopBPlaying = true;
                    loopACounter = 0;
                }
                else if (loopACounter >= numLoopsA) {
                    newLoop = true;
                }
            }
        }
        else if (loopBPlaying) {
            if ((loopB != null) && (loopB.Length > 0)) {
                audio.clip = loopB[Random.Range(0, loopB.Length)];
                SoundManager.PlayAudioSource(audio);
                triggerTime = audio.clip.length;

                loopBCounter++;

                if ((loopC != null) && (loopC.Length > 0) && (loopBCounter >= numLoopsB)) {
                    loopBPlaying = false;
                    loopCPlaying = true;
                    loopBCounter = 0;
                }
                else if (loopBCounter >= numLoopsB) {
                    newLoop = true;
                }
            }
        }
        else if (loopCPlaying) {
            if ((loopC != null) && (loopC.Length > 0)) {
                audio.clip = loopC[Random.Range(0, loopC.Length)];
                SoundManager.PlayAudioSource(audio);
                triggerTime = audio.clip.length;

                loopCCounter++;

                // After numLoopsC plays, a new cycle is requested only if A has clips. If A is
                // empty, loopCPlaying stays set and C keeps repeating.
                if ((loopA != null) && (loopA.Length > 0) && (loopCCounter >= numLoopsC)) {
                    loopCCounter = 0;
                    newLoop = true;
                }
            }
        }
        else {
            // If no group flag is set, newLoop is raised so that the next call picks a group
            // again.
            newLoop = true;
        }
    }
}
