/*
 * Drives the shooting loop and the illusion of a growing ball. Shots come from a pool: one is
 * loaded kinematic at the start marker once the lobby is hidden and ammo remains, then fired with
 * a force scaled to the current world ratio. A hit returns the shot to the pool after a short
 * delay, counts it, and pushes every rigidbody of the big ball upward. Each hit below the target
 * tweens _ballRelativeScale, which moves the world container's scale and the camera's orthographic
 * size together; the final hit raises SlimeFullyGrown instead. Init must be called to load the
 * first shot and to listen for continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using DefKit;
using UnityEngine;
using Object = UnityEngine.Object;

public class SlimeManager: MonoBehaviour
{
    [Space]
    [Header("Shot Parameters")]
    [SerializeField, Tooltip("Target number of hits to win the level"), Range(1, 100)]
    private int _targetHitCount = 10;
    [SerializeField, Tooltip("Vector representing the force applied to the slime shot on shoot action")]
    private Vector3 _shotForce = Vector3.up;
    [SerializeField, Tooltip("Vector representing the force applied to the slime ball on hit action,"
                             + " in the direction of the hitting shot's velocity")]
    private float _hitForceMagnitude = 1.0f;
    [SerializeField, Tooltip("Delay in seconds to pass after a slime shot hits the ball,"
                             + " before 'applying' the hit's force and removing the shot")]
    private float _slimeHitDelay = 0.1f;

    [Space]
    [Header("Grow Parameters")]
    [SerializeField, Tooltip("Duration in seconds of the grow animation")]
    private float _growTweenDuration = 0.25f;
    [SerializeField, Tooltip("The normalized scale progress for each hit")]
    private AnimationCurve _growTweenAnimationCurve = new AnimationCurve {
        keys = new []{ new Keyframe(0, 0), new Keyframe(1, 1) }
    };
    [SerializeField, Tooltip("The normalized scale progress for each hit")]
    private float _growAmountPerHit = 0.05f;

    [SerializeField, Tooltip("Minimum and maximum world scale values")]
    private Vector2 _worldScaleMinMax = new Vector2(8, 3);
    [SerializeField, Tooltip("Minimum and maximum camera orthographic size values")]
    private Vector2 _cameraOrthographicSizeMinMax = new Vector2(8, 3);
    [SerializeField, Tooltip("The main camera. we use it to zoom in/out as we shrink/expand the world,"
                             + " to create the illusion the ball is growing")]
    private Camera _mainCamera;
    [SerializeField, Tooltip("A transform containing all world elements except the ball. used to scale the world up/down")]
    private Transform _worldContainer;
    [SerializeField, Tooltip("Slider used to scale the world and set camera orthographic size from minimum scale to maximum scale"), Range(0, 1)]
    private float _ballRelativeScale;
    [SerializeField, Tooltip("Reference to the slime shot prefab")]
    private GameObject _slimeShotPrefab;
    [SerializeField, Tooltip("Reference to the slime success shot prefab")]
    private GameObject _slimeSuccessShotPrefab;
    [SerializeField, Tooltip("Reference to the wheel prefab")]
    private GameObject _wheelPrefab;
    [SerializeField, Tooltip("Reference to the slime renderer")]
    private MeshRenderer _slimeRenderer;
    [SerializeField, Tooltip("Marker for the start position of a slime shot")]
    private Transform _slimeShotStartPositionMarker;

    [SerializeField, Tooltip("Big slime ball physics controller")]
    private PhysXMassSpringModel _physXMassSpringModel;

    [SerializeField]
    private ParticleSystem _hitParticles;

    [Space]
    [SerializeField, Tooltip("The layer of the center ball "
                             + "(successful hits on it will trigger score count)")]
    private LayerMask _centerBallCollidersLayer;

    private readonly Vector3 VECTOR3_ONE = Vector3.one;

    /// <summary>
    /// Inactive shots waiting for reuse; GetOrInstantiateSlimeShot takes them in first-in,
    /// first-out order.
    /// </summary>
    private List<SlimeShotController> _slimeShotsPool;
    /// <summary>
    /// Receives newly instantiated shots and loses each one when it returns to the pool.
    /// </summary>
    private List<SlimeShotController> _activeSlimeShots;
    private Coroutine _scaleWithEaseCoroutine;
    private int _hitCount;

    /// <summary>
    /// Layer index computed lazily from the mask and cached.
    /// </summary>
    private int? _centerBallLayer;
    private SingleSoundPlayer _soundPlayer;
    /// <summary>
    /// Null while nothing is loaded, for example with no ammo or right after a shot, before the
    /// next load finishes.
    /// </summary>
    private SlimeShotController _loadedShot;

    public static event Action SlimeFullyGrown;
    public static event Action<float> LevelProgressed;

    /// <summary>
    /// With the defaults, 3 / 8 = 0.375.
    /// </summary>
    private float FinalWorldScaleRatio =>
        _worldScaleMinMax.y / _worldScaleMinMax.x;

    /// <summary>
    /// Equals the world scale divided by its starting value: at 0.5, Lerp(1, 0.375, 0.5) = 0.6875,
    /// matching 5.5 / 8.
    /// </summary>
    private float CurrentWorldScaleRatio =>
        Mathf.Lerp(1.0f, FinalWorldScaleRatio, _ballRelativeScale);

    public static event Action SlimeHit;

    /// <summary>
    /// The pool lists must exist before any load, and UpdateScale applies the serialized relative
    /// scale to the world and camera before the first frame.
    /// </summary>
    private void Awake() {
        InitializePool();
        InitializeScore();
        UpdateScale();
        _soundPlayer = GetComponent<SingleSoundPlayer>();
    }

    public void Init() {
        LoadSlimeShot();
        GameManager.Continued += OnContinue;
    }

    private void InitializePool() {
        _slimeShotsPool = new List<SlimeShotController>();
        _activeSlimeShots = new List<SlimeShotController>();
    }

    private void InitializeScore() {
        _hitCount = 0;
    }

    private void OnValidate() {
        UpdateScale();
    }

    private void UpdateScale() {
        UpdateWorldScale();
        UpdateCameraSize();
    }

    private void UpdateCameraSize() {
        _mainCamera.orthographicSize = Mathf
           .Lerp(_cameraOrthographicSizeMinMax.x, _cameraOrthographicSizeMinMax.y, _ballRelativeScale);
    }

    private void UpdateWorldScale() {
        _worldContainer.localScale =
            VECTOR3_ONE * Mathf.Lerp(_worldScaleMinMax.x, _worldScaleMinMax.y, _ballRelativeScale);
    }

    /// <summary>
    /// Loads only when no shot is already waiting, so a continue does not stack a second shot.
    /// </summary>
    public void OnContinue()
    {
        if (_loadedShot == null) {
            LoadSlimeShot();
        }
    }

    public void LoadSlimeShot() {
        StartCoroutine(DelayedLoad());
    }
    IEnumerator DelayedLoad() {
        yield return new WaitUntil(() => !Lobby.instance.isShowing);
        // With no ammo the slot stays null, which makes ShootSlimeShot do nothing until something
        // reloads.
        if (LevelManager.instance.GetAmmo() == 0) {
            _loadedShot = null;
            yield break;
        }
        _loadedShot = GetOrInstantiateSlimeShot();

        // Kinematic, so the shot stays at the marker until AddForceToShot releases it.
        _loadedShot.Rigidbody.isKinematic = true;
        PrepareLoaded(_loadedShot);
    }

    public void ShootSlimeShot() {
        if (_loadedShot == null) {
            return;
        }

        AddForceToShot(_loadedShot);
        _loadedShot.Shoot();
        // The slot is cleared before the asynchronous reload, so a repeated shoot call meanwhile
        // returns early.
        _loadedShot = null;
        LoadSlimeShot();
    }

    private void PrepareLoaded(SlimeShotController slimeShotController) {
        // Gives the shot the ball's current material so both look alike.
        slimeShotController._slimeBallRenderer.material = _slimeRenderer.material;
        // Subscribed on every load and removed in ReturnSlimeShotToPool, so a reused shot never
        // holds duplicate handlers.
        slimeShotController.HitDetected += OnSlimeShotHitDetected;
        slimeShotController.transform.SetParent(_slimeShotStartPositionMarker);

        slimeShotController.gameObject.SetActive(true);
    }

    private SlimeShotController GetOrInstantiateSlimeShot() {
        SlimeShotController slimeShotController;
        if (_slimeShotsPool.Count == 0) {
            slimeShotController = InstantiateSlime();
        }
        else {
            // The oldest pooled shot is reused first.
            slimeShotController = _slimeShotsPool[0];
            _slimeShotsPool.RemoveAt(0);
        }

        return slimeShotController;
    }

    private void AddForceToShot(SlimeShotController slimeShotController) {
        var shootingForce = _shotForce * CurrentWorldScaleRatio;

        _loadedShot.Rigidbody.isKinematic = false;
        slimeShotController.Rigidbody.AddForce(shootingForce);
    }

    private SlimeShotController InstantiateSlime() {
        var slimeShotController = Object
           .Instantiate(_slimeShotPrefab).GetComponentInChildren<SlimeShotController>();

        // Set once at creation; pooled shots keep the layer when reused.
        slimeShotController.SetTargetLayer(GetCenterBallLayer());

        _activeSlimeShots.Add(slimeShotController);
        return slimeShotController;
    }

    private void OnSlimeShotHitDetected(SlimeShotController slimeShotController) {
        StartCoroutine(SlimeHitDelayed(slimeShotController));
        // SlimeHit fires at once, while counting waits for _slimeHitDelay; so the check below
        // still sees the count before this hit, for example 9 of 10 on the winning shot.
        SlimeHit.SafeInvoke();

        // Check if this is the last shot - then no success shot will be created (to avoid collision problems on level up)
        if (_targetHitCount - _hitCount == 1)
            return;

        // Spawned as a child of this manager.
        Object.Instantiate(_slimeSuccessShotPrefab, transform);
    }

    private IEnumerator SlimeHitDelayed(SlimeShotController slimeShotController) {
        yield return new WaitForSeconds(_slimeHitDelay);

        // The shot is pooled before the hit is counted, so even the winning shot is recycled.
        ReturnSlimeShotToPool(slimeShotController);
        RegisterHit();
        AddForceToBigBall(slimeShotController);

        // Particles are enabled on the first counted hit but only played on the final one.
        if (!_hitParticles.gameObject.activeInHierarchy)
            _hitParticles.gameObject.SetActive(true);

        if (_hitCount == _targetHitCount)
            _hitParticles.Play();
    }

    public void SetTargetHitCount(int count) {
        _targetHitCount = count;
    }

    private void RegisterHit() {
        _hitCount++;

        // The final hit returns before growing or reporting progress: with a target of 10, hits 1
        // to 9 report 0.1 to 0.9, and hit 10 only raises SlimeFullyGrown.
        if (_hitCount == _targetHitCount) {
            HandleLevelComplete();
            return;
        }

        // Clamps the count back to the target so later progress fractions stay at or below 1.
        if (_hitCount > _targetHitCount) {
            Debug.LogErrorFormat("Hit count exceeded goal - This should not happen. Current hit count: {0}", _hitCount);
            _hitCount = _targetHitCount;
        }

        StartScaleWithEase();
        
        FerrisWheelController.instance.IncreaseNumberOfSides();
        LevelProgressed.SafeInvoke((float)_hitCount / _targetHitCount);
    }

    private void HandleLevelComplete() {
        SlimeFullyGrown.SafeInvoke();
    }

    private void AddForceToBigBall(SlimeShotController slimeShotController) {
        var forceToAdd = Vector3.up * _hitForceMagnitude;

        foreach (var rigidbodyPart in _physXMassSpringModel.m_rigidBodies) {
            rigidbodyPart.AddForce(forceToAdd);
        }
    }

    private void StartScaleWithEase() {
        _soundPlayer.Play();
        // Stopping the running tween keeps two coroutines from writing _ballRelativeScale at once;
        // the new one starts from whatever partial value was reached.
        if (_scaleWithEaseCoroutine != null) {
            StopCoroutine(_scaleWithEaseCoroutine);
            _scaleWithEaseCoroutine = null;
        }

        _scaleWithEaseCoroutine = StartCoroutine(ScaleWithEase());
    }

    private IEnumerator ScaleWithEase() {
        var startTime = Time.time;
        var startScale = _ballRelativeScale;
        // Target is one hit ahead, e.g. hit 3 of 10 aims at 0.4.
        var endScale = (_hitCount + 1f) / _targetHitCount;

        // The loop ends before relativeTime reaches 1, so the assignment after it snaps exactly to
        // endScale.
        while (Time.time < startTime + _growTweenDuration) {
            var relativeTime = (Time.time - startTime) / _growTweenDuration;
            
            _ballRelativeScale = Mathf.Lerp(startScale, endScale, _growTweenAnimationCurve.Evaluate(relativeTime));
            UpdateScale();
            
            yield return null;
        }

        _ballRelativeScale = endScale;
        UpdateScale();
    }

    private int GetCenterBallLayer() {
        if (!_centerBallLayer.HasValue) {
            _centerBallLayer = BitmaskToLayer(_centerBallCollidersLayer);
        }

        return _centerBallLayer.Value;
    }

    private void ReturnSlimeShotToPool(SlimeShotController slimeShotController) {
        slimeShotController.gameObject.SetActive(false);
        slimeShotController.HitDetected -= OnSlimeShotHitDetected;
        slimeShotController.Rigidbody.velocity = Vector3.zero;
        _activeSlimeShots.Remove(slimeShotController);
        _slimeShotsPool.Add(slimeShotController);
    }

    /// <summary>
    /// Returns the index of the highest set bit: 256 gives 8, and 10 (binary 1010) gives 3. Zero or
    /// a negative mask gives 31.
    /// </summary>
    public static int BitmaskToLayer(int bitmask) {
        var result = bitmask > 0 ? 0 : 31;
        while( bitmask > 1 ) {
            bitmask = bitmask >> 1;
            result++;
        }
        
        return result;
    }

    void OnDestroy()
    {
        // Pairs with the subscription made in Init.
        GameManager.Continued -= OnContinue;
    }
}
