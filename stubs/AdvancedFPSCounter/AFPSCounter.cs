// Stand-in for Advanced FPS Counter (outside code): one counter object that measures frames per
// second, memory in use and the device's description while its counters are enabled. Nothing is
// drawn; the values are kept in each counter's LastValue.
using System;
using CodeStage.AdvancedFPSCounter.Labels;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter.Labels
{
    public enum LabelAnchor { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3, UpperCenter = 4, LowerCenter = 5 }
}

namespace CodeStage.AdvancedFPSCounter.CountersData
{
    public abstract class BaseCounterData
    {
        public bool Enabled { get; set; } = true;
        public LabelAnchor Anchor { get; set; }
        public string LastValue { get; protected set; } = "";

        internal abstract void Measure();
    }

    public class FPSCounterData : BaseCounterData
    {
        private int _frames;
        private float _seconds;

        internal override void Measure()
        {
            _frames++;
            _seconds += Time.unscaledDeltaTime;
            if (_seconds < 0.5f) return;
            LastValue = "FPS: " + Mathf.RoundToInt(_frames / _seconds);
            _frames = 0;
            _seconds = 0f;
        }
    }

    public class MemoryCounterData : BaseCounterData
    {
        internal override void Measure()
        {
            LastValue = "MEM: " + (GC.GetTotalMemory(false) / (1024 * 1024)) + " MB";
        }
    }

    public class DeviceInfoCounterData : BaseCounterData
    {
        internal override void Measure()
        {
            LastValue = Environment.OSVersion + ", " + Environment.ProcessorCount + " CPU, " + Screen.width + "x" + Screen.height;
        }
    }
}

namespace CodeStage.AdvancedFPSCounter
{
    using CodeStage.AdvancedFPSCounter.CountersData;

    public class AFPSCounter : MonoBehaviour
    {
        public static AFPSCounter Instance { get; private set; }

        public readonly FPSCounterData fpsCounter = new FPSCounterData();
        public readonly MemoryCounterData memoryCounter = new MemoryCounterData();
        public readonly DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();

        /// <summary>
        /// These layout settings are only stored and nothing reads them, whereas in Advanced FPS
        /// Counter they size and place the labels it draws.
        /// </summary>
        public bool AutoScale { get; set; }
        public int FontSize { get; set; } = 14;
        public float LineSpacing { get; set; }
        public int CountersSpacing { get; set; }
        public Vector2 PaddingOffset { get; set; }
        public int BackgroundPadding { get; set; }

        /// <summary>Creates the counter object (kept across scenes), or returns the one there is.</summary>
        public static AFPSCounter AddToScene()
        {
            if (Instance != null) return Instance;
            var go = new GameObject("Advanced FPS Counter");
            DontDestroyOnLoad(go);
            return go.AddComponent<AFPSCounter>();
        }

        public static void SelfDestroy()
        {
            if (Instance != null) Destroy(Instance.gameObject);
            Instance = null;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        private void Update()
        {
            foreach (var counter in new BaseCounterData[] { fpsCounter, memoryCounter, deviceInfoCounter })
                if (counter.Enabled) counter.Measure();
        }
    }
}
