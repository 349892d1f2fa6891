/*
 * Holds tunable visual settings and turns the player's total mass into camera size, title scale
 * and quality switches. GetCameraScale adds up the mass of the player's microbes, reads a value
 * from a piecewise-linear mass table, and multiplies it by a small factor for microbe count and by
 * cameraScaleFactor. OnChangeTotalMass compares mass with serialized thresholds to switch off
 * shader deformation, microbe deformation, all deformation and full-resolution map rendering.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualConfig : Singleton<VisualConfig> {

    #region Text Properties

    [SerializeField] private AnimationCurve TitleScaleCurve;
    [SerializeField] private float TitleMinCoofToShow;
    [SerializeField] private float TitleMaxCoofToShow;

    #endregion

    #region Camera Properties

    /// <summary>
    /// Pairs of mass and camera value, in rising key order, read by linear interpolation. The key
    /// -1 lets masses near zero use the first value, and float.MaxValue ensures some key is always
    /// at least the mass.
    /// </summary>
    private static List<KeyValuePair<float, float>> scaleByMassConfig = new List<KeyValuePair<float, float>>() {
        new KeyValuePair<float, float>(-1, 20), // min
        new KeyValuePair<float, float>(50, 20),
        new KeyValuePair<float, float>(100, 25),
        new KeyValuePair<float, float>(200, 33),
        new KeyValuePair<float, float>(400, 42),
        new KeyValuePair<float, float>(700, 46),
        new KeyValuePair<float, float>(1000, 50),
        new KeyValuePair<float, float>(2000, 55),
        new KeyValuePair<float, float>(3000, 63),
        new KeyValuePair<float, float>(4000, 72),
        new KeyValuePair<float, float>(5000, 80),
        new KeyValuePair<float, float>(10000, 100),
        new KeyValuePair<float, float>(float.MaxValue, 120)
    };

    /// <summary>
    /// The entry at index n-1 is n raised to 0.06, so the factor grows slowly from 1 for one
    /// microbe to about 1.18 for sixteen.
    /// </summary>
    private static List<float> scaleByPlayersAmountConfig = new List<float> {
        Mathf.Pow(1, 0.06f),
        Mathf.Pow(2, 0.06f),
        Mathf.Pow(3, 0.06f),
        Mathf.Pow(4, 0.06f),
        Mathf.Pow(5, 0.06f),
        Mathf.Pow(6, 0.06f),
        Mathf.Pow(7, 0.06f),
        Mathf.Pow(8, 0.06f),
        Mathf.Pow(9, 0.06f), 
        Mathf.Pow(10, 0.06f),
        Mathf.Pow(11, 0.06f),
        Mathf.Pow(12, 0.06f),
        Mathf.Pow(13, 0.06f),
        Mathf.Pow(14, 0.06f),
        Mathf.Pow(15, 0.06f),
        Mathf.Pow(16, 0.06f),
    };

    [SerializeField] private AnimationCurve CameraScaleCurve;
    [SerializeField] private float CameraPlayerMaxSize;
    [SerializeField] private float cameraScaleFactor = 25;

    #endregion

    #region Shader & Deformation Properties 

    /// <summary>
    /// The shader references are reloaded from the skin manager's materials only when the value
    /// changes.
    /// </summary>
    protected bool IsShaderDeformationDisabled {
        set {
            if (_isShaderDeformationDisabled != value) {
                _isShaderDeformationDisabled = value;
                var skinMng = Singleton<MicrobeSkinManager>.Instance;
                MicrobeShader = skinMng.MicrobeMaterial.shader;
                BurpShader = skinMng.BurpSkinMaterial.shader;
                SpikeShader = skinMng.SpikeMaterial.shader;
            }
        }
    }

    public bool MapLowResolution {
        get => _mapLowResolution;
        protected set {
            if (_mapLowResolution != value) {
                _mapLowResolution = value;
            }
        }
    }

    protected Shader MicrobeShader;
    protected Shader BurpShader;
    protected Shader SpikeShader;

    private bool _isShaderDeformationDisabled;
    public Material MapMaterial;

    public bool IsDeformationDisabled { get; protected set; }
    public bool IsDeformationMicrobeDisabled { get; protected set; }

    public int DeformationUpdateRate = 10;

    [SerializeField] private int DeformationDisableAll = 150;
    [SerializeField] private int DeformationDisableMicrode = 100;

    public float ShaderDeformationMaxRadius = 10f;
    [SerializeField] private float ShaderDeformationDisableAtScore = 100f;
    [SerializeField] private float MapLowResolutionAtScore = 200;

    private bool _mapLowResolution;

    #endregion

    #region Own player Visual parameters

    public int DeadMinMass = 22;
    public float MictobeDeformationMaxReadiusDiffetencePercent = 40;

    #endregion

    protected override void Awake() {
        base.Awake();
        // Caps rendering at 45 frames per second once this singleton wakes.
        Application.targetFrameRate = 45;
    }

    private void Start() {
        Debug.Log("Start VisualConfig");
    }

    public void OnChangeTotalMass(int currentMass) {
        // All comparisons are strict. With the default thresholds, mass 120 switches off shader
        // and microbe deformation but keeps full deformation (cutoff 150) and the full-resolution
        // map (cutoff 200).
        IsShaderDeformationDisabled = currentMass > Singleton<VisualConfig>.Instance.ShaderDeformationDisableAtScore;
        IsDeformationDisabled = currentMass > Singleton<VisualConfig>.Instance.DeformationDisableAll;
        IsDeformationMicrobeDisabled = currentMass > Singleton<VisualConfig>.Instance.DeformationDisableMicrode;
        MapLowResolution = currentMass > MapLowResolutionAtScore;
    }

    public float GetMicrobTitleScale(float factor) {
        // Factors below the minimum return 0, which hides the title. Others are clamped to the
        // range and mapped through the curve.
        if (factor < TitleMinCoofToShow) {
            return 0;
        }

        factor = Mathf.Clamp(factor, TitleMinCoofToShow, TitleMaxCoofToShow);
        factor = TitleScaleCurve.Evaluate(factor);
        return factor;
    }

    private float GetAmountScaleFactor(int amount) {
        // Counts are clamped to 1 to 16 before indexing, so zero or more than sixteen microbes
        // never read outside the list.
        amount = (amount > scaleByPlayersAmountConfig.Count) ? scaleByPlayersAmountConfig.Count : amount;
        amount = (amount < 1) ? 1 : amount;
        return scaleByPlayersAmountConfig[amount - 1];
    }

    private float GetMassScaleFactor(float totalMass) {
        float factor = 1.0f;
        for (int i = 0, amount = scaleByMassConfig.Count; i < amount; i++) {
            // GetCameraScale passes at least 1, so the first key (-1) never matches, and the loop
            // always finds prev at index i-1. For mass 150, key 200 matches: 25 + (50/100) × (33 −
            // 25) = 29.
            if (scaleByMassConfig[i].Key >= totalMass) {
                KeyValuePair<float, float> prev = scaleByMassConfig[i - 1];
                KeyValuePair<float, float> next = scaleByMassConfig[i];
                
                factor = prev.Value + ((totalMass - prev.Key) / (next.Key - prev.Key)) * (next.Value - prev.Value);
                return factor;
            }
        }
        // Reached only if no key is at least the mass.
        factor = scaleByMassConfig[scaleByMassConfig.Count - 1].Value;
        return factor;
    }


    public float GetCameraScale() {
        float totalMass = 0;

        var list = Singleton<GameObjectFactory>.Instance.PlayerMicrobes;
        for (int i = 0, amount = list.Count; i < amount; i++) {
            totalMass += list[i].Model.Mass;
        }

        // Raising zero mass to 1 keeps the table lookup inside its first segment.
        if (totalMass <= 0) { // if microbes are dead
            totalMass = 1;
        }

        float cameraHalfSizeY =
            cameraScaleFactor *
            GetMassScaleFactor(totalMass)
            * GetAmountScaleFactor(list.Count);

        // For one microbe of mass 150 with the default factor, 25 × 29 × 1 = 725. Any result below
        // 180 is raised to 180.
        if (cameraHalfSizeY < 180) cameraHalfSizeY = 180;
        return cameraHalfSizeY;
    }
}
