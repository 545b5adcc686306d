/*
 * Speaks text with System.Speech synthesis, and an empty catch in each method discards every
 * failure. Both Say overloads create their own synthesizer, set it up, block until speech ends and
 * then dispose it. Read uses a synthesizer the caller supplies and returns at once.
 */
using System.Speech.Synthesis;

namespace PurchaseManager.Utilities
{
    public class Speech
    {
        public static void Say(string something, int rate = 1)
        {
            try
            {
                SpeechSynthesizer synth = new SpeechSynthesizer();
                // Rate must lie between -10 and 10. A value outside that range throws, and the
                // catch discards the error, so nothing is spoken.
                synth.Rate = rate;
                synth.Volume = 100;
                synth.Speak(something);
                synth.Dispose();
            }
            catch
            {
            }
        }

        public static void Read(string something, SpeechSynthesizer voice, int rate)
        {
            try
            {
                voice.Rate = rate;
                voice.Volume = 100;
                // SpeakAsync queues the text and returns at once, so the caller must keep voice
                // alive and undisposed until speech finishes.
                voice.SpeakAsync(something);
            }
            catch
            {
            }
        }

        public static void Say(string something, int rate, VoiceGender gender, VoiceAge age)
        {
            try
            {
                SpeechSynthesizer synth = new SpeechSynthesizer();
                synth.SelectVoiceByHints(gender, age);
                synth.Rate = rate;
                synth.Volume = 100;
                synth.Speak(something);
                synth.Dispose();
            }
            catch
            {
            }
        }
    }
}
