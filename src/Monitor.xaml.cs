/*
 * Hall display window that shows the called ticket and reads it aloud. SetNumber fills the text
 * blocks, and PlayNumberVoice gathers an intro clip plus one clip per digit from the alert folder.
 * PlayAudioSequence joins them with silences into one 44.1 kHz stereo float stream, played off the
 * UI thread on the device GetCorrectDeviceIndex picks. SampleRateResampler lets byte-based Media
 * Foundation resampling sit in the sample-provider chain.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NAudio.MediaFoundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;


namespace SocketQ;

/// تبدیل نرخ نمونه درست برای تمام فرمت‌های صوتی (مونو، PCM، IEEE Float)
public class SampleRateResampler : ISampleProvider, IDisposable
{
    private readonly MediaFoundationResampler resampler;

    /// <summary>
    /// Output is float at the target rate with the source's channel count. Samples are turned back
    /// into a wave stream because the resampler reads bytes.
    /// </summary>
    public SampleRateResampler(ISampleProvider source, int targetSampleRate)
    {
        var floatFormat = WaveFormat.CreateIeeeFloatWaveFormat(targetSampleRate, source.WaveFormat.Channels);
        resampler = new MediaFoundationResampler(source.ToWaveProvider(), floatFormat);
    }

    public WaveFormat WaveFormat => resampler.WaveFormat;

    /// <summary>
    /// count is in floats at 4 bytes each: count 1024 asks for 4096 bytes and returns bytesRead / 4
    /// samples, or 0 once the source ends.
    /// </summary>
    public int Read(float[] buffer, int offset, int count)
    {
        byte[] byteBuffer = new byte[count * 4];
        int bytesRead = resampler.Read(byteBuffer, 0, byteBuffer.Length);
        Buffer.BlockCopy(byteBuffer, 0, buffer, offset * 4, bytesRead);
        return bytesRead / 4;
    }

    public void Dispose() => resampler.Dispose();
}

public partial class Monitor : Window
{
    /// <summary>
    /// Clips live in an alert folder beside the executable; missing files are skipped without
    /// notice.
    /// </summary>
    private readonly string alertPath = Path.Combine(AppContext.BaseDirectory, "alert");

    public Monitor()
    {
        InitializeComponent();
    }

    /// <summary>
    /// async void lets the main window call it without awaiting; the text updates before any sound
    /// plays.
    /// </summary>
    public async void SetNumber(string number, string customerName, string counter, int waiting)
    {
        txtNumber.Text = number;
        txtCustomerName.Text = customerName;
        txtCounter.Text = counter;
        txtWaiting.Text = $"افراد منتظر: {waiting} نفر";

        // پخش صوتی شماره نوبت
        await PlayNumberVoice(number);
    }

    // ==================== پخش صوتی استاندارد و بدون مشکل ====================
    private async Task PlayNumberVoice(string number)
    {
        List<string> soundFiles = new();

        // 1. صدای "شماره"
        string shomarePath = Path.Combine(alertPath, "shomare.mp3");
        if (File.Exists(shomarePath))
            soundFiles.Add(shomarePath);

        // 2. عدد به عدد
        foreach (char c in number)
        {
            // Non-digits are skipped, so 042 yields the intro clip followed by clips 0, 4 and 2.
            if (char.IsDigit(c))
            {
                string digitPath = Path.Combine(alertPath, $"{c}.mp3");
                if (File.Exists(digitPath))
                    soundFiles.Add(digitPath);
            }
        }

        if (soundFiles.Count > 0)
        {
            // Playback blocks until it finishes, so it runs on a thread-pool thread.
            await Task.Run(() => PlayAudioSequence(soundFiles));
        }
    }

    /// <summary>
    /// Leads with 600 ms of silence, then each clip, with 250 ms gaps between clips but none after
    /// the last. Every part is brought to 44.1 kHz stereo float so ConcatenatingSampleProvider
    /// accepts them. Example: intro plus three digits gives four clips and three gaps.
    /// </summary>
    private void PlayAudioSequence(List<string> soundFiles)
    {
        int deviceNumber = GetCorrectDeviceIndex();
        var openedParts = new List<IDisposable>();

        try
        {
            var sequence = new List<ISampleProvider>();

            // فرمت استاندارد خروجی (همیشه فرمت یکسان)
            var standardFormat = WaveFormat.CreateIeeeFloatWaveFormat(44100, 2);

            // سکوت ۰.۶ ثانیه ثابت
            ISampleProvider initialSilence = new SilenceProvider(standardFormat)
                .ToSampleProvider()
                .Take(TimeSpan.FromMilliseconds(600));
            sequence.Add(initialSilence);

            for (int i = 0; i < soundFiles.Count; i++)
            {
                string file = soundFiles[i];
                if (!File.Exists(file)) continue;

                var fileReader = new AudioFileReader(file);
                openedParts.Add(fileReader);

                // تبدیل فرمت به استاندارد (مونو → استریو، نرخ ۴۴۱۰۰)
                ISampleProvider finalProvider = fileReader;

                if (finalProvider.WaveFormat.Channels == 1)
                    finalProvider = new MonoToStereoSampleProvider(finalProvider);

                if (finalProvider.WaveFormat.SampleRate != standardFormat.SampleRate)
                {
                    var resampler = new SampleRateResampler(finalProvider, standardFormat.SampleRate);
                    openedParts.Add(resampler);
                    finalProvider = resampler;
                }

                sequence.Add(finalProvider);

                // سکوت بین صدا ۰.۲۵ ثانیه
                if (i < soundFiles.Count - 1)
                {
                    ISampleProvider silence = new SilenceProvider(standardFormat)
                        .ToSampleProvider()
                        .Take(TimeSpan.FromMilliseconds(250));
                    sequence.Add(silence);
                }
            }

            // A single entry is only the leading silence, so nothing is played.
            if (sequence.Count <= 1) return;

            var concatenated = new ConcatenatingSampleProvider(sequence);
            using var waveOut = new WaveOutEvent { DeviceNumber = deviceNumber };

            using (var waitHandle = new ManualResetEvent(false))
            {
                waveOut.PlaybackStopped += (s, e) => waitHandle.Set();
                waveOut.Init(concatenated);
                waveOut.Play();
                // Waits for PlaybackStopped for at most 20 seconds. Leaving the using scope then
                // disposes waveOut, stopping any sound still playing.
                waitHandle.WaitOne(TimeSpan.FromSeconds(20));
            }
        }
        catch { }
        finally
        {
            // پاکسازی: هر فایل و مبدل نرخ نمونه، چه پخش تمام شود چه خطا رخ دهد
            foreach (var part in openedParts) part.Dispose();
        }
    }

    /// <summary>
    /// Finds the first active render endpoint whose name lacks the three excluded fragments. It
    /// then walks WaveOut devices in index order and returns the first whose product name begins
    /// that endpoint's name or contains one of the listed fragments. -1, the WaveOut mapper for the
    /// default device, is returned when nothing matches or enumeration throws.
    /// </summary>
    private int GetCorrectDeviceIndex()
    {
        try
        {
            using var enumerator = new MMDeviceEnumerator();
            var validDevices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active)
                                         .ToList();

            // اولین دستگاه صوتی صفحه نمایش (مانیتور یا تلویزیون)
            var displayDevice = validDevices
                .FirstOrDefault(d => !d.FriendlyName.Contains("Realtek", StringComparison.OrdinalIgnoreCase) &&
                           !d.FriendlyName.Contains("Speaker", StringComparison.OrdinalIgnoreCase) &&
                           !d.FriendlyName.Contains("Headphone", StringComparison.OrdinalIgnoreCase));

            for (int i = 0; i < WaveOut.DeviceCount; i++)
            {
                var caps = WaveOut.GetCapabilities(i);

                // پیدا کردن دقیق بر اساس نام
                if (displayDevice != null &&
                    displayDevice.FriendlyName.StartsWith(caps.ProductName, StringComparison.OrdinalIgnoreCase))
                    return i;

                // اولویت با کارت‌های مهم و رایج
                if (caps.ProductName.Contains("SAMSUNG", StringComparison.OrdinalIgnoreCase) ||
                    caps.ProductName.Contains("HDMI", StringComparison.OrdinalIgnoreCase) ||
                    caps.ProductName.Contains("TV", StringComparison.OrdinalIgnoreCase) ||
                    caps.ProductName.Contains("Intel", StringComparison.OrdinalIgnoreCase) ||
                    caps.ProductName.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase) ||
                    caps.ProductName.Contains("AMD", StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
        }
        catch { }

        return -1; // پیش‌فرض
    }
}
