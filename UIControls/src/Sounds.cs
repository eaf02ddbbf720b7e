/*
 * Plays short buzzer tone sequences on a background thread. Each public method replaces whatever
 * is queued with its own tones and wakes the thread. The thread sets the speaker frequency for
 * each tone, keeps the speaker on across consecutive tones, and turns it off once the queue is
 * empty. Tones reach the speaker only on Windows CE; StartUp and Sleep also queue tones elsewhere,
 * but the thread skips the speaker there.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Beltetro.DirectIO;

namespace UIControls
{
  public class Sounds
  {
    #region Frequencies

    /// <summary>
    /// Frequencies in hertz, passed to Speaker.SetFrequency.
    /// </summary>
    private const int B1 = 62;
    private const int AS2 = 116;
    private const int AS3 = 233;
    private const int AS4 = 466;
    private const int G5 = 784;
    private const int AS5 = 932;
    private const int F6 = 1395;
    private const int AS6 = 1865;
    private const int D7 = 2349;
    private const int C6 = 1046;
    private const int E6 = 1318;
    private const int G6 = 1568;
    private const int D6 = 1175;
    private const int FS6 = 1480;
    private const int A6 = 1760;
    private const int GS6 = 1662;
    private const int B6 = 1976;
    private const int E7 = 2637;

    #endregion

    #region Sounds

    /// <summary>
    /// One tone: a frequency for Speaker.SetFrequency, and the number of milliseconds the thread
    /// waits before moving to the next tone.
    /// </summary>
    class Sound
    {
      public readonly int Frequency;
      public readonly int Duration;

      public Sound(int frequency, int duration)
      {
        Frequency = frequency;
        Duration = duration;
      }
    }

    private static Sound[] hitSounds = new Sound[]
      {new Sound(AS6, 20)};

    private static Sound[] missSounds = new Sound[]
      {new Sound(AS5, 20)};

    private static Sound[] actionSounds = new Sound[]
      {new Sound(D6, 20), new Sound(F6, 20), new Sound(AS6, 20)};

    private static Sound[] warningSounds = new Sound[]
      {new Sound(AS5, 100), new Sound(AS4, 100), new Sound(AS5, 100),
       new Sound(AS4, 100), new Sound(AS5, 100), new Sound(AS4, 100)};

    private static Sound[] startupSounds = new Sound[]
      {new Sound(E6, 100), new Sound(GS6, 100), new Sound(B6, 100), new Sound(E7, 100)};

    private static Sound[] sleepSounds = new Sound[]
      {new Sound(E7, 100), new Sound(B6, 100), new Sound(GS6, 100), new Sound(E6, 100)};
    
    #endregion

    #region Threading

    public static bool SoundsOff = false;

    private static Queue<Sound> soundQueue = new Queue<Sound>();

    /// <summary>
    /// Wakes the sound thread. PlaySounds sets it and the thread resets it under the same lock, so
    /// a new sequence queued during a tone cuts that tone short.
    /// </summary>
    private static ManualResetEvent soundEvent = new ManualResetEvent(false);

    static Sounds()
    {
      Thread thread = new Thread(SoundThread);
      thread.Priority = ThreadPriority.AboveNormal;
      thread.IsBackground = true;
      thread.Start();
    }

    private static void SoundThread()
    {
      bool buzzerOn = false;

      while(true)
      {
        Sound current;
        lock(soundQueue)
        {
          // While SoundsOff is set, queued tones stay in the queue and the thread goes idle as if
          // the queue were empty.
          current = (soundQueue.Count == 0 || SoundsOff) ? null : soundQueue.Dequeue();
          soundEvent.Reset();
        }
        
        if (current != null)
        {
          if (Environment.OSVersion.Platform == PlatformID.WinCE)
          {
            Speaker.SetFrequency(current.Frequency);
            if (!buzzerOn)
            {
              Speaker.TurnOn();
              buzzerOn = true;
            }
            // Waits for the tone's duration, returning early if PlaySounds signals new tones.
            soundEvent.WaitOne(current.Duration, false);
          }
        }
        else
        {
          if (buzzerOn)
          {
            Speaker.TurnOff();
            buzzerOn = false;
          }
            // With the queue drained, this blocks with no timeout until PlaySounds sets the event.
            soundEvent.WaitOne();
        }
      }
    }

    private static void PlaySounds(Sound[] sounds)
    {
      lock(soundQueue)
      {
        // The queue is cleared first, so a new request interrupts the rest of any sequence that is
        // still playing.
        soundQueue.Clear();
        for (int i = 0; i < sounds.Length; ++i)
        {
          soundQueue.Enqueue(sounds[i]);
        }
        soundEvent.Set();
      }
    }

    #endregion

    #region Public Methods

    public void Action()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        PlaySounds(actionSounds);
      }
    }

    public void Hit()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        PlaySounds(hitSounds);
      }
    }

    public void Miss()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        PlaySounds(missSounds);
      }
    }

    public void StartUp()
    {
      PlaySounds(startupSounds);
    }

    public void Sleep()
    {
      PlaySounds(sleepSounds);
    }

    public void Warning()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        PlaySounds(warningSounds);
      }
    }

    #endregion

  }
}
