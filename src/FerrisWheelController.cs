/*
 * Builds and spins a ring of pin objects. Each rebuild destroys the old pins, spawns the
 * configured number around the pins container, sets their length scale and places them evenly on a
 * circle of the given radius. Rebuilds run on Awake, after inspector edits, and whenever a public
 * setter changes the pin count, the pre-colored count or the side length. Update turns the whole
 * object around its forward axis every frame. A static instance points at the most recently
 * awakened wheel, and an optional coroutine tints a spread of pins with the current slime color
 * shortly after they spawn.
 */
using System.Collections;
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

public class FerrisWheelController : MonoBehaviour
{
    #region Exposed to inspector fields
    [SerializeField]
    [Tooltip("Number of sides the wheel should have")]
    [Range(0, 72)]
    private int _numberOfPins;
    [SerializeField]
    [Tooltip("the distance of the sides from the center of the wheel")]
    [Range(0, 5)]
    private float _radius;

    [SerializeField]
    [Tooltip("The percentage length of the collider relative to the side size")]
    [Range(0, 5)]
    private float _relativeColliderLength;

    [SerializeField]
    [Tooltip("How fast should the wheel rotate")]
    private float _rotationSpeed = 10;
    [SerializeField]
    [Tooltip("Container used to place pins into")]
    private Transform _pinsContainer;
    [SerializeField]
    [Tooltip("Container used to place sides into")]
    private Transform _sidesContainer;
    [SerializeField]
    [Tooltip("Prefab used to create the sides of the wheel")]
    private GameObject _pinPrefab;

    [Space]
    [SerializeField]
    [Header("Physics Layers")]
    [Tooltip("The layer shots can go through")]
    private LayerMask _passableLayer;
    [SerializeField]
    [Tooltip("The layer shots cannot go through")]
    private LayerMask _impassableLayer;
    #endregion

    /// <summary>
    /// Lets Initialize build only once; Awake clears it just before calling Initialize.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Assigned at the end of Awake, after the first build, so other scripts reach the last
    /// awakened wheel.
    /// </summary>
    public static FerrisWheelController instance;

    /// <summary>
    /// How many pins ChainSideColoring tints after each rebuild; zero skips the coroutine.
    /// </summary>
    private int _numberOfPreColors;
    
    /// <summary>
    /// The _current fields record the values last applied, and the Is properties compare them with
    /// the inspector values.
    /// </summary>
    private int _currentNumberOfPins;
    
    private float _currentCollidersLength;
    private Transform[] _sideTransforms;
    
    private float _currentRadius;
    
    private bool IsColliderLengthAdjusted
    {
        // Exact float comparison. Each rebuild zeroes the recorded length first, so this is true
        // only when the requested length is itself zero.
        get { return _currentCollidersLength.Equals(_relativeColliderLength); }
    }
    
    private bool IsNumberOfPinsSet
    {
        get { return _currentNumberOfPins == _numberOfPins; }
    }
    
    private bool IsRadiusSet
    {
        get { return _currentRadius.Equals(_radius); }
    }

    #region MonoBehaviour
    
    private void Awake()
    {
        _isInitialized = false;
        
        // Clears leftovers and recorded values so the first build starts from an upright, empty
        // wheel.
        TryCleanupSideTransforms();
        ResetCurrentParameters();
        ResetTransformState();
        
        Initialize();
        instance = this;
    }

    public void SetSpeed(float s)
    {
        // Maps a normalized speed to degrees per second, so 0.5 becomes 100; GetSpeed divides by
        // the same 200, so the two round-trip.
        _rotationSpeed = s * 200;
    }
    public float GetSpeed()
    {
        return _rotationSpeed / 200;
    }
    public void IncreaseNumberOfSides()
    {
        
    }

    public void SetNumberOfPins(float s)
    {
        // Rounds the float (7.4 becomes 7) before rebuilding, so a slider value can drive it
        // directly.
        _numberOfPins = Mathf.RoundToInt(s);
        BuildWheel();
    }

    public void SetNumberOfPreColored(int amount)
    {
        _numberOfPreColors = amount;
        BuildWheel();
    }
    public void SetSideLength(float s)
    {
        _relativeColliderLength = s;
        BuildWheel();
    }
    
    private void OnValidate()
    {
        BuildWheel();
    }

    private void Update()
    {
        RotateWheel();
    }

    #endregion

    private void ResetTransformState()
    {
        transform.rotation = Quaternion.identity;
    }

    private void ResetCurrentParameters()
    {
        _currentRadius = 0;
        _currentCollidersLength = 0;
        _currentNumberOfPins = 0;
    }

    private void RotateWheel()
    {
        // Turns the wheel by speed times frame time, so the rate is per second whatever the frame
        // rate.
        transform.Rotate(Vector3.forward, _rotationSpeed * Time.deltaTime);
    }
    
    private void Initialize()
    {
        if (_isInitialized)
        {
            return;
        }

        _isInitialized = true;

        BuildWheel();
    }

    private void BuildWheel()
    {
        SetupSides();
    }
    
    
    private void TryAdjustSideLengths()
    {
        if (IsColliderLengthAdjusted)
        {
            return;
        }
        
        for (int i = 0; i < _sideTransforms.Length; i++)
        {
            var sideTransform = _sideTransforms[i];        
            // Only the X scale changes, so the prefab's own Y and Z scale are kept.
            sideTransform.localScale = new Vector3(_relativeColliderLength, sideTransform.localScale.y, sideTransform.localScale.z);
        }

        _currentCollidersLength = _relativeColliderLength;
    }

    private void SetupSides()
    {
       // Order matters: pins must exist before their scale and position are set, and spawning
       // resets the recorded values that those steps compare against.
       TryInstantiatePins();

       TryAdjustSideLengths();

       TrySetSideTransformsPosition();
    }

    private void TryInstantiatePins()
    {
        // Old pins are queued for destruction and recorded values zeroed, so every rebuild starts
        // fresh even when nothing changed.
        TryCleanupSideTransforms(); 
        ResetCurrentParameters();
        
        _sideTransforms = new Transform[_numberOfPins];

        for (int i = 0; i < _numberOfPins; i++)
        {
            GameObject spawnedSide = Instantiate(_pinPrefab, _pinsContainer);
            _sideTransforms[i] = spawnedSide.transform;
            // New pins start on the impassable layer, converted from the mask by
            // SlimeManager.BitmaskToLayer.
            _sideTransforms[i].gameObject.layer = SlimeManager.BitmaskToLayer(_impassableLayer);
            SetRotation(i);
        }

        _currentNumberOfPins = _numberOfPins;

        if (_numberOfPreColors != 0)
        {
            StartCoroutine(ChainSideColoring());
        }
    }

    private IEnumerator ChainSideColoring()
    {
        for (int i = 0; i < _numberOfPreColors; i++)
        {
            // Integer division spreads the tinted pins: 12 pins with 4 to tint gives indices 0, 3,
            // 6 and 9. With 3 pins and 4 to tint it gives 0, 0, 1 and 2.
            var index = i * _sideTransforms.Length / _numberOfPreColors;
            _sideTransforms[index].GetComponent<BarrelSideColor>().SetColor(SlimeBallController.instance.GetSlimeColor());
            // Splits 0.3 seconds across the tints, so 4 tints come 0.075 seconds apart.
            yield return new WaitForSeconds(0.3f / (_numberOfPreColors));
        }
    }
    
    private void InstantiateSideAtBottom()
    {
        // Defaults to the first child. A child wins only if the lowest point of its bounds is
        // below 100 and below that of every earlier child.
        Transform closestSideTransform = _pinsContainer.GetChild(0);
        float minYBounds = 100;
        
        for (int i = 0; i < _pinsContainer.childCount; i++)
        {
            Collider col = _pinsContainer.GetChild(i).GetComponent<Collider>();
            
            bool isActive = col.gameObject.activeSelf;
            // Each collider is switched on briefly so its bounds can be read, and then its
            // previous active state is restored.
            col.gameObject.SetActive(true);
            
            float currentYBounds = col.bounds.min.y;
            
            col.gameObject.SetActive(isActive);

            if (currentYBounds < minYBounds)
            {
                closestSideTransform = _pinsContainer.GetChild(i);
                minYBounds = currentYBounds;
            }
        }

        closestSideTransform.gameObject.SetActive(true);
    }

    private void SetRotation(int sideTransformIndex)
    {
        // The angle steps clockwise from the top. With 4 pins, index 1 is at 90 degrees and gets a
        // -90 Z rotation, which matches the position set in TrySetSideTransformsPosition.
        float sideTransformRotation = (360f / _numberOfPins) * sideTransformIndex;
        _sideTransforms[sideTransformIndex].localRotation = Quaternion.Euler(0, 0, -sideTransformRotation);
    }

    private void SetSidePassability(int sideTransformIndex)
    {
        // Moves one pin to the passable layer.
        _sideTransforms[sideTransformIndex].gameObject.layer = SlimeManager.BitmaskToLayer(_passableLayer);
    }
    
    private void TrySetSideTransformsPosition()
    {
        for (int i = 0; i < _numberOfPins; i++)
        {
            float sideTransformRotation = (360f / _numberOfPins) * i;
            float sideRotationInRadians = sideTransformRotation * Mathf.Deg2Rad;
            
            // Sine for X and cosine for Y put index 0 at (0, radius) and step clockwise. With 4
            // pins and radius 2, index 1 lands at (2, 0).
            _sideTransforms[i].localPosition = 
                new Vector3(Mathf.Sin(sideRotationInRadians) * _radius, Mathf.Cos(sideRotationInRadians) * _radius, 0);
        }

        _currentRadius = _radius;
    }
    
    private void TryCleanupSideTransforms()
    {
        // Nothing to remove before the first build or after an empty one.
        if (_sideTransforms == null || _sideTransforms.Length == 0)
        {
            return;
        }
        
        for (int i = _sideTransforms.Length - 1; i >= 0; i--)
        {
            Destroy(_sideTransforms[i].gameObject);
        }
        
        //Destroy prefabs
        for (int i = _pinsContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(_pinsContainer.GetChild(i).gameObject);
        }

        // Set to null so a repeated call returns early.
        _sideTransforms = null;
    }
}
