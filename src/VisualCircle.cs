/*
 * Draws a round, deformable body for a model that is either a microbe or a spike. It builds a fan
 * mesh around a ring of nodes, grows the ring with the model's size, dents it where it touches
 * other circles or walls, and eases the drawn shape toward that target. FixedUpdate, throttled by
 * a config rate, computes dented target nodes from the collision list. Update eases the drawn
 * nodes toward them, measures a radius from the result, and lays out smile, title, score,
 * boosters, hat and tie around that radius before pushing vertices to both meshes. SpawnObject,
 * called from Start, sets VisualInited, which gates most other work. The class also drives
 * invisibility shading, an invulnerability blink and an overlay shield mesh.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;

public class VisualCircle : Visual
{
    /// <summary>
    /// Holds one contact found in UpdateMeshData: the unit direction from this center toward the
    /// contact, the two points where the rims cross, those points as vectors from this center, and
    /// a depth value that scales the dent. The constructor reads index 0 of the vectors and indices
    /// 0 and 1 of the points, so both arrays need at least two entries.
    /// </summary>
    public struct CollisionData
    {
        public Vector3 direction;
        public float interAngle;
        public Vector3[] interPoints;
        public Vector3[] interVectors;
        public Vector3 intersectionCenter;
        public float amplitude;

        public CollisionData (Vector3 direction_, Vector3[] intersPoints_, Vector3[] intersVectors_, float ampl_)
        {
            direction = direction_;
            interPoints = intersPoints_;
            interVectors = intersVectors_;

            // Half-width of the contact arc in degrees. For example, if the direction points right
            // and the first crossing lies 30° above it, interAngle is 30, and nodes up to about
            // 30° either side of the direction can be dented.
            interAngle = Vector3.Angle (direction, interVectors[0]);
            // Midpoint of the chord between the two crossing points. Node targets are picked along
            // this chord.
            intersectionCenter = Vector3.Lerp (interPoints[0], interPoints[1], 0.5f);

            amplitude = ampl_;
        }
    }


    /// <summary>
    /// Static, so all instances share it. It is cleared at the start of each UpdateMeshData call
    /// and holds only the contacts of the circle being processed.
    /// </summary>
    private static List<CollisionData> collData = new List<CollisionData>();
    /// <summary>
    /// Static scratch buffer, overwritten for each contact and handed to CollisionData by
    /// reference. interAngle is computed from it inside the constructor.
    /// </summary>
    private static Vector3[] _intersVector = new Vector3[2];

    private const string VISIBILITY_MATERIAL_TAG = "_Opacity";
    /// <summary>
    /// Booster icons are rebuilt and repositioned once per this many UpdateBoosterData calls,
    /// unless the call is forced.
    /// </summary>
    private const int _boosterUpdateInterval = 20;
    /// <summary>
    /// Used in two ways: as the blink half-period in seconds, and as the dimmed value written to
    /// the "_Opacity" shader property.
    /// </summary>
    private const float _blinkTimeout = 0.3f; 

    public string _debugInfo = string.Empty;
    public float _smileCounter = 0;
    public bool _degubLog = false;
    public GameObject _titleObject;
    private TextMeshPro _titleFont;
    public GameObject _scoreObject;
    private TextMeshPro _scoreFont;
    public float _zOffsetFont;
    /// <summary>
    /// Depth computed by UpdateZOffset; larger circles get a more negative value. OnPositionChanged
    /// applies it.
    /// </summary>
    private float _zOffset;
    public GameObject _smileObject;
    public SpriteRenderer _smileRenderer;

    public GameObject _hatObject;
    public SpriteRenderer _hatRenderer;

    public GameObject _tieObject;
    public SpriteRenderer _tieRenderer;

    public AnimationCurve _collisionCurve;

    public bool _disableDeformations = true;

    public float _zOffsetShadow = 2f;
    public float _zOffsetHat = -0.5f;
    public float _zOffsetTie = 0.5f;
    public float _animationInterpRadFactor = 1f;
    public float _collisionAplyingFactor = 1f;

    public int _bodySegments = 20;
    public float _bodyRadius = 2f;


    private float _fontOriginalSizeTitle;
    private float _fontOriginalSizeScore;

    /// <summary>
    /// Radius of the size-scaled ring, scaled back by GetUVTextSize. It drives collision radii,
    /// alpha and spike depth.
    /// </summary>
    private float _actualRadius = 1f;
    /// <summary>
    /// Radius of the drawn, eased ring, scaled the same way. It drives layout of labels and
    /// accessories and non-spike depth.
    /// </summary>
    private float _descreteRadius = 1f;

    private Vector3 _hatOriginalScale = Vector3.zero;
    private Vector3 _tieOriginalScale = Vector3.zero;

    private Vector3 _shadowOriginalScale = Vector3.zero;
    private Vector3 _shadowOriginalPosition = Vector3.zero;

    private Vector2 _fontOriginalPositionTitle = Vector3.zero;
    private Vector2 _fontOriginalPositionScore = Vector3.zero;

    private Mesh _mainMesh;
    [SerializeField] GameObject _meshObject;
    [SerializeField] MeshRenderer mainMeshBig;
    private Mesh _shieldMesh;
    [SerializeField] GameObject _shieldObject;

    /// <summary>
    /// Ring before any growth. UpdateSize adds growth to it, and OnDestroy copies it back into the
    /// other three arrays.
    /// </summary>
    private Vector3[] _nodePositionsOriginal;
    /// <summary>
    /// Ring grown by model size; the collision dents are applied relative to it.
    /// </summary>
    private Vector3[] _nodePositionsActual;
    /// <summary>
    /// Target ring after collision dents. When deformations are off, it is the same array object as
    /// _nodePositionsActual.
    /// </summary>
    private Vector3[] _nodePositionsUpdated;
    /// <summary>
    /// Ring actually drawn, eased toward _nodePositionsUpdated each frame. All four arrays have
    /// _bodySegments + 5 slots; SpawnObject fills only indices 0 to _bodySegments, and the rest
    /// stay at zero.
    /// </summary>
    private Vector3[] _nodePositionsDescrete;
    private Vector3[] _nodeDirection;
    private Vector3[] _vertices;
    private Color[] _colors;
    /// <summary>
    /// Second UV channel with random values in 0.1 to 0.5, one per vertex, fixed at spawn.
    /// </summary>
    private List<Vector2> _UV2;

    public float _debugInfoSIZE;

    public bool _handleTitle = true;


    /// <summary>
    /// Set by UpdateSize. While it is true, UpdateMeshes recalculates the bounds of both meshes
    /// after writing vertices.
    /// </summary>
    private bool _needRecalcMeshBounds = true;

    /// <summary>
    /// Cache of the last color written to the vertices, so the color arrays are rebuilt only when
    /// the color or size-based alpha changes.
    /// </summary>
    private Color _lastSettedShaderColor = Color.black;

    private int _updateCounter = 0;

    private int _currentSmileIndex = 0;

    /// <summary>
    /// Records which visibility state was last applied, so UpdateVisibility calls
    /// SetMainObjectVisiblity only on a transition.
    /// </summary>
    private enum VisibilityLevel
    {
        none,
        visible,
        invisibleMine,
        invisibleNotMine,
    }

    private VisibilityLevel _visibilityLevel = VisibilityLevel.none;

    private Vector3 _boosterOriginalPosition = Vector3.zero;
    private Vector3 _boosterOriginalSize = Vector3.zero;

    private int _boosterUpdateTimer = 0;
    public GameObject _boosterObject;
    public GameObject _boosterPrefab;
    public float _zOffsetBooster = 2f;
    public float _boostersPaddings = 1f;

    private List<PlayerVisualBooster> _boosters = new List<PlayerVisualBooster>();

    /// <summary>
    /// "0" means no hat. HatUpdateHandler compares each new hat id with this to decide whether to
    /// load a sprite.
    /// </summary>
    private string _lastHatType = "0";
    [SerializeField]
    private float tiePositionFactor1 = 0.5f;
    [SerializeField]
    private float tiePositionFactor2 = 2f;
    [SerializeField]
    private float tiePositionFactor3 = 90f;
    /// <summary>
    /// Null or empty means no tie. It is updated only when a new tie sprite load is started.
    /// </summary>
    private string _lastTieType = null;

    /// <summary>
    /// _blink turns the flashing on, _blinkTrigger is the current dim or full phase, and _blinkTime
    /// counts seconds since the last toggle.
    /// </summary>
    private bool _blink;
    private bool _blinkTrigger;
    float _blinkTime;

    /// <summary>
    /// _avatarOverlayHas mirrors the behaviour's overlay flag, and _avatarOverlaySetted is the
    /// state last applied to the shield. A difference between them triggers SettupAvatarOverlay.
    /// </summary>
    private bool _avatarOverlaySetted = false;
    private bool _avatarOverlayHas = false;

    protected override void Awake ()
    {
        base.Awake ();
    }

	/// <summary>
	/// Font positions and sizes and the booster transform are captured before SpawnObject, because
	/// SpawnObject's layout calls scale from them. Smile, hat and tie originals are captured only
	/// for microbes. The random smile index is in 0 to 9, since the integer Range excludes its
	/// maximum.
	/// </summary>
	void Start ()
    {
        if (_handleTitle)
        {
            _titleFont = _titleObject.GetComponent<TextMeshPro>();
            _scoreFont = _scoreObject.GetComponent<TextMeshPro>();

            _fontOriginalPositionTitle = _titleObject.transform.localPosition;
            _fontOriginalSizeTitle = _titleFont.fontSize;

            _fontOriginalPositionScore = _scoreObject.transform.localPosition;
            _fontOriginalSizeScore = _scoreFont.fontSize;

            _boosterOriginalPosition = _boosterObject.transform.localPosition;
            _boosterOriginalSize = _boosterObject.transform.localScale;
        }

        SpawnObject();

        if (_model.IsMicrobe())
        {
            _shadowOriginalScale = _smileObject.transform.localScale;
            _shadowOriginalPosition = _smileObject.transform.localPosition;

            _smileRenderer.sprite = MicrobeSkinManager.Instance.GetSmileSprite(UnityEngine.Random.Range(0, 10));
            _smileObject.SetActive(false);

            _hatOriginalScale = _hatObject.transform.localScale;
            _tieOriginalScale = _tieObject.transform.localScale;
        }
    }
    /// <summary>
    /// True for a microbe with no owner. Such bodies get the microbe or burp material and show no
    /// title, smile, hat, tie or overlay.
    /// </summary>
    private bool isMeBurp ()
    {
        return _model.IsMicrobe() && ((MicrobeBehaviour)_model.Behavior).Owner == null;
    }
    /// <summary>
    /// Snaps the ring to the current size, reapplies the burp skin when needed, and forces a
    /// booster rebuild.
    /// </summary>
    public void InitUpdateOriginal()
    {
        UpdateSize(true);

        if (isMeBurp())
        {
            SetupBurpSkin ();
        }

        UpdateBoosterData (true);
    }
    /// <summary>
    /// A spike eases to its new size and returns before the booster refresh. A microbe snaps to
    /// size; an ownerless one also gets the burp skin. A model of neither kind only has its
    /// boosters refreshed.
    /// </summary>
    public void InitUpdateDublicate()
    {
        if (_model.IsSpike())
        {
            UpdateSize(false);
            return;
        }

        if (_model.IsMicrobe())
        {
            if (((MicrobeBehaviour)_model.Behavior).Owner == null)
            {
                UpdateSize(true);
                SetupBurpSkin();
            }
            else
            {
                UpdateSize(true);
            }
        }

        UpdateBoosterData (true);
    }

    /// <summary>
    /// Publishes the drawn radius to a public field for inspection, then either skips deformation
    /// or runs it on every DeformationUpdateRate-th physics step. For example, with a rate of 3,
    /// the counter goes 1 and 2 (return), then 3 resets it and the step runs.
    /// </summary>
    public void FixedUpdate ()
    {
        _debugInfoSIZE = _descreteRadius;

        if (_disableDeformations)
        {
            // This assigns the reference, not a copy, so both fields point at the same array and
            // later writes through either show in both.
            _nodePositionsUpdated = _nodePositionsActual;

            UpdateZOffset();

            return;
        }

        _updateCounter ++;

        if ( _updateCounter < VisualConfig.Instance.DeformationUpdateRate )
        {
            return;
        }
        else
        {
            _updateCounter = 0;
        }

        // Spikes are never dented; they take the grown ring directly as their target.
        if (VisualInited)
        {
            UpdateObjectData();

            if (_model.IsMicrobe())
            {
                UpdateMeshData ();
            }
            else if (_model.IsSpike())
            {
                _nodePositionsUpdated = _nodePositionsActual;
            }

            UpdateZOffset();
        }
    }
    /// <summary>
    /// Runs every rendered frame, independent of the physics throttle. The easing inside
    /// UpdateMeshes uses Time.deltaTime, so its speed does not depend on how often FixedUpdate
    /// runs.
    /// </summary>
    public void Update ()
    {
        if (VisualInited)
        {
            UpdateMeshes ();

            SmileUpdate ();

            UpdateInvulnerable ();
        }
    }

    public override void OnSizeChanged()
    {
        UpdateSize(false);
    }
    /// <summary>
    /// Grows each node outward along its direction by radius_ = (Size - 1) * GetMeshRadius(1). For
    /// example, a microbe of Size 3 gives 2 * 1/0.95 ≈ 2.105; added to a ring of radius 2/0.95 ≈
    /// 2.105, the nodes end at about 4.21. When instant is false, only the target moves and the
    /// drawn ring eases there. Ownerless microbes always snap.
    /// </summary>
    private void UpdateSize(bool instant = false)
    {
        if(isMeBurp())
        {
            instant = true;
        }

        if (VisualInited)
        {
            // Sizes below 1 leave everything unchanged. Size exactly 1 puts the ring back at its
            // original radius.
            if (_model.Size - 1f < 0f)
            {
                return;
            }

            _needRecalcMeshBounds = true;

            float radius_ = (_model.Size - 1f) * GetMeshRadius(1f);

            for (int i = 0; i < _nodePositionsActual.Length; i++)
            {
                _nodePositionsActual[i] = _nodePositionsOriginal[i] + _nodeDirection[i] * radius_;
            }

            if (instant)
            {
                _nodePositionsActual.CopyTo (_nodePositionsDescrete, 0);
            }

            // The low-resolution mesh is scaled to a diameter of 2 * radius_. MapLowResolution
            // then decides which of the two body objects is active.
            mainMeshBig.gameObject.transform.localScale = new Vector3 (radius_ * 2f, radius_ * 2f, 1f);

            mainMeshBig.gameObject.SetActive (VisualConfig.Instance.MapLowResolution);
            _meshObject.SetActive (!VisualConfig.Instance.MapLowResolution);
        }
    }
    public override void OnPositionChanged()
    {
        // The z value comes from the last UpdateZOffset call, so depth changes appear on the next
        // position change.
        transform.localPosition = new Vector3 (_model.Position.x, _model.Position.y, _zOffset);
    }
    /// <summary>
    /// Fraction of the mesh radius that the texture's visible body fills: 0.7 for spikes, 0.95 for
    /// everything else.
    /// </summary>
    private float GetUVTextSize ()
    {
        if (_model.IsSpike ())
        {
            return 0.7f;
        }
        else
        {
            return 0.95f;
        }
    }
    private float GetMeshRadius (float r_)
    {
        // Equals r / GetUVTextSize(), which enlarges the mesh so its visible content has radius r.
        // For example, r = 2 gives 2.105 for a microbe and 2.857 for a spike. CalculateRadiuses
        // multiplies by the same fraction to undo this.
        return r_ + r_ / GetUVTextSize() * (1f - GetUVTextSize());
    }
    public void SpawnObject()
    {
        // Five extra slots beyond the segment count; only _bodySegments + 1 of them are filled
        // below.
        int meshSegs = _bodySegments + 4;
        int vectorsNum = meshSegs + 1;

        _nodePositionsUpdated = new Vector3 [vectorsNum];
        _nodePositionsActual = new Vector3 [vectorsNum];
        _nodePositionsOriginal = new Vector3 [vectorsNum];
        _nodeDirection = new Vector3 [vectorsNum];
        _nodePositionsDescrete = new Vector3 [vectorsNum];

        // Node angles start at 0° at the top (sine gives x, cosine gives y) and step 360 /
        // _bodySegments degrees. With 20 segments the step is 18°, and node 20 at 360° lands on
        // node 0, closing the ring.
        vectorsNum = _bodySegments + 1;

        float tempAngle = 0f;
        for (int i = 0; i < vectorsNum; i++)
        {
            float tempX = Mathf.Sin (Mathf.Deg2Rad * tempAngle) * GetMeshRadius (_bodyRadius);
            float tempY = Mathf.Cos (Mathf.Deg2Rad * tempAngle) * GetMeshRadius (_bodyRadius);
            _nodePositionsOriginal [i] = new Vector3 (tempX, tempY, 0f);

            _nodePositionsUpdated [i] = new Vector3 (tempX, tempY, 0f);
            _nodePositionsActual [i] = new Vector3 (tempX, tempY, 0f);

            _nodeDirection [i] = new Vector3 (tempX, tempY, 0f).normalized;

            tempAngle += 360f / _bodySegments;
        }

        _mainMesh = new Mesh ();
        _shieldMesh = new Mesh ();

        // Each segment gets three vertices of its own (rim node i, rim node i + 1, then the
        // center), so no vertex is shared. The triangle indices therefore equal the vertex
        // indices.
        Vector2 [] _uv = new Vector2 [_bodySegments * 3];
        _vertices = new Vector3 [_bodySegments * 3];
        int [] _triangles = new int [_bodySegments * 3];

        for (int i = 0; i < _bodySegments; i++)
        {
            int _index0 = i * 3;
            int _index1 = i * 3 + 1;
            int _index2 = i * 3 + 2;

            _vertices [_index0] = _nodePositionsOriginal [i];
            _vertices [_index1] = _nodePositionsOriginal [i + 1];
            _vertices [_index2] = Vector3.zero;

            _triangles [_index0] = _index0;
            _triangles [_index1] = _index1;
            _triangles [_index2] = _index2;

            Vector2 _zeroUV = new Vector2 (0.5f, 0.5f);

            // Maps each rim direction onto the unit square centered at (0.5, 0.5), so the
            // texture's inscribed circle covers the fan. The center vertex takes (0.5, 0.5).
            Vector2 _uv0 = (Vector2) _nodePositionsOriginal [i].normalized * 0.5f + _zeroUV;
            Vector2 _uv1 = (Vector2) _nodePositionsOriginal [i + 1].normalized * 0.5f + _zeroUV;

            _uv [_index0] = _uv0;
            _uv [_index1] = _uv1;
            _uv [_index2] = new Vector2 (0.5f, 0.5f);
        }

        _colors = new Color [_vertices.Length];
        _UV2 = new List<Vector2> ();

        // The color comes from the avatar color index and is cached, so UpdateMeshes rewrites
        // colors only once the alpha or index changes it.
        Color color = MicrobeSkinManager.GetPlayerColor(_model.AvatarColorIndex);
        _lastSettedShaderColor = color;

        for (int i = 0; i < _vertices.Length; i++)
        {
            _colors [i] = color;

            _UV2.Add (new Vector2 (
                UnityEngine.Random.Range (0.1f, 0.5f), 
                UnityEngine.Random.Range (0.1f, 0.5f)));
        }

        _mainMesh.vertices = _vertices;
        _mainMesh.triangles = _triangles;
        _mainMesh.uv = _uv;
        // Marked dynamic because UpdateMeshes rewrites the vertices every frame.
        _mainMesh.MarkDynamic ();
        _mainMesh.colors = _colors;
        _mainMesh.SetUVs (1, _UV2);

        // The shield mesh uses the same vertex, triangle and UV arrays and is rewritten alongside
        // the main mesh, so the overlay follows the body's deformation.
        _shieldMesh.vertices = _vertices;
        _shieldMesh.triangles = _triangles;
        _shieldMesh.uv = _uv;
        _shieldMesh.MarkDynamic ();
        _shieldMesh.colors = _colors;

        _meshObject.GetComponent<MeshFilter>().mesh = _mainMesh;
        _meshObject.GetComponent<MeshFilter>().sharedMesh = _mainMesh;
        _shieldObject.GetComponent<MeshFilter>().mesh = _shieldMesh;
        _shieldObject.GetComponent<MeshFilter>().sharedMesh = _shieldMesh;

        // Besides hiding the shield, this puts the mesh object under this transform and clears
        // both overlay flags.
        SetShieldInvisible ();

        // Must be set before the calls below, because SetupSkin and UpdateSize do nothing while
        // VisualInited is false.
        VisualInited = true;

        _avatarOverlayHas = false;
        _avatarOverlaySetted = false;

        SetupTitleName(_model.StringIdentity);
        SetupSkin(_model.IntegerIdentity);
        UpdateObjectData();
        UpdateSize(true);
    }

    /// <summary>
    /// Publishes the grown radius to the base class. UpdateMeshData reads RealRadius, and other
    /// circles read CollisionRadius through Visual when computing their own contacts.
    /// </summary>
    private void UpdateObjectData()
    {
        RealRadius = _actualRadius;
        CollisionRadius = _actualRadius;
    }
    /// <summary>
    /// Works in two phases. First it turns the collision list into contacts: at most one non-wall
    /// circle, plus every wall. Then, for each node, it finds the strongest press among the
    /// contacts and pulls the node inward by it, writing the targets that UpdateMeshes eases
    /// toward.
    /// </summary>
    private void UpdateMeshData()
    {
        Vector3 _pos = transform.position;

        collData.Clear ();

        int _need = 0;

        // The list is walked from the end, so among non-wall models only the last one is used;
        // _need makes the loop skip the rest. Walls are all added.
        for (int k = _collisionList.Count - 1; k > -1; k--)
        {
            Model _model_ = _collisionList [k];

            if (_model_.IsWall () == false)
            {
                if (_need > 0)
                {
                    continue;
                }
                // The code reads indices 0 and 1 of the returned array as the two rim crossing
                // points.
                Vector3[] collisionVectors = GeometryCore.GetCircleUntersectionPoints (_model.Position, RealRadius, _model_.Position, _model_.Visual.CollisionRadius);
                _intersVector [0] = collisionVectors [0] - _model.Position3d;
                _intersVector [1] = collisionVectors [1] - _model.Position3d;

                Vector3 direction = (_model_.Position - _model.Position).normalized;

                // Depth is RealRadius minus the distance from this center to the chord midpoint,
                // floored at 0. For example, with RealRadius 3 and the midpoint 2 away, the depth
                // is 1.
                float amlitude = Vector3.Distance (_model.Position, Vector3.Lerp (collisionVectors[0], collisionVectors[1], 0.5f));
                amlitude = RealRadius - amlitude;
                amlitude = Mathf.Max (0f, amlitude);

                collData.Add (new CollisionData(direction, collisionVectors, _intersVector, amlitude));

                _need ++;
            }
            else
            {
                VisualWall visualWall = (VisualWall) _model_.Visual;
                Vector3 closestPointOnLine = GeometryCore.GetClosestPointOnLine ( visualWall._collisionPoints[0], visualWall._collisionPoints[1], _model.Position);
                // Half the chord length where the wall line cuts this circle, sqrt(R² - d²). For
                // example, R = 3 and d = 2 give about 2.236, and the two points lie that far
                // either side of the closest point along the wall's build direction. If d exceeds
                // R, the argument is negative and Mathf.Sqrt returns NaN.
                float _distFromWall = Mathf.Sqrt (Mathf.Pow (RealRadius, 2f) - Mathf.Pow (Vector3.Distance (_model.Position, closestPointOnLine), 2f));

                Vector3[] collisionVectors = new Vector3[2];
                Vector3 outVector_ = (visualWall._buildDirection * _distFromWall);

                collisionVectors[0] = closestPointOnLine + outVector_;
                collisionVectors[1] = closestPointOnLine - outVector_;
                _intersVector[0] = collisionVectors[0] - _model.Position3d;
                _intersVector[1] = collisionVectors[1] - _model.Position3d;

                Vector3 direction = (closestPointOnLine - _model.Position3d).normalized;

                // For walls the depth value is twice the center-to-line distance. For example, d =
                // 2 gives 4.
                float amlitude = Vector3.Distance (_model.Position, closestPointOnLine) * 2;

                collData.Add (new CollisionData(direction, collisionVectors, _intersVector, amlitude));
            }
        }

        // A node is pressed by a contact when its angle from the contact direction, divided by
        // interAngle, is at most _collisionAplyingFactor. The press target is a point on the
        // chord: the chord midpoint for a node on the direction, an endpoint at the arc's edge.
        // For example, with factor 1, interAngle 30 and a node 15° off, the ratio is 0.5 and the
        // target lies halfway between the nearer crossing point and the midpoint.
        for (int i = 0; i < _nodePositionsActual.Length; i++)
        {
            //findNearest hit
            Vector3 _direct = _nodeDirection [i];
            // Node position in world space. TransformDirection rotates without scaling, and the
            // result is compared against points derived from model positions.
            Vector3 _world = _pos + transform.TransformDirection (_nodePositionsActual[i]);

            float _maxAmplitude = 0f;
            float _minDistance = 0f;

            Vector3? _correction = null;

            Vector3 inter_ = Vector3.zero;


            for (int j = 0; j < collData.Count; j++)
            {
                CollisionData _col = collData [j];

                // Contacts whose arc half-width exceeds 89°, meaning they cover more than half the
                // circle, are ignored.
                if ( _col.interAngle > 89f)
                {
                    continue;
                }

                float _angle = Vector3.Angle (_direct, _col.direction);
                float _anmleFactor = _angle / _col.interAngle;

                if ( _anmleFactor <= _collisionAplyingFactor )
                {
                    _minDistance = _col.amplitude;

                    float _iterpFactor = (_collisionAplyingFactor - _anmleFactor) / _collisionAplyingFactor;
                    _iterpFactor = Mathf.Min (_iterpFactor, 1f);

                    if (Vector3.Angle(_direct, _col.interVectors[0]) < Vector3.Angle(_direct, _col.interVectors[1]))
                    {
                        inter_ = Vector3.Lerp( _col.interPoints[0], _col.intersectionCenter, _iterpFactor );
                    }
                    else
                    {
                        inter_ = Vector3.Lerp( _col.intersectionCenter, _col.interPoints[1], 1f - _iterpFactor );
                    }

                    // The node-to-target distance is normalized by depth, clamped to 0 to 1,
                    // shaped by the curve and scaled back by depth. A depth of 0 with a nonzero
                    // distance gives an infinite ratio, which clamps to 1.
                    float _dist = Vector2.Distance (_world, inter_) / _minDistance;
                    float _pressPower = _collisionCurve.Evaluate (Mathf.Clamp (_dist, 0f, 1f));
                    _pressPower *= _minDistance;

                    // Keeps the largest press over all contacts; a press equal to the current
                    // maximum replaces it.
                    if (_pressPower < _maxAmplitude)
                        continue;

                    _maxAmplitude = _pressPower;
                    _correction = _direct * _pressPower;
                }
            }

            if (_correction != null)
            {
                // The node direction points outward, so subtracting moves the node toward the
                // center.
                _nodePositionsUpdated [i] = _nodePositionsActual [i] - (Vector3) _correction;
            }
            else
            {
                _nodePositionsUpdated [i] = _nodePositionsActual [i];
            }
        }
    }

    /// <summary>
    /// Each node moves toward its target at a roughly constant speed of _actualRadius *
    /// _animationInterpRadFactor units per second, and snaps once it is within one step. For
    /// example, with radius 2, factor 1, dt 0.02 and a distance of 1, the lerp factor is 0.04 and
    /// the node moves 0.04 units. A distance of 0 gives an infinite factor, which clamps to 1.
    /// </summary>
    private void UpdateMeshes()
    {
        for (int _vectCnt = 0; _vectCnt < _nodePositionsUpdated.Length; _vectCnt ++)
        {
            float _lerpFactor = Vector3.Distance (_nodePositionsDescrete [_vectCnt], _nodePositionsUpdated [_vectCnt]);
            _lerpFactor = _actualRadius * _animationInterpRadFactor / _lerpFactor * Time.deltaTime;
            _lerpFactor = Mathf.Clamp (_lerpFactor, 0f, 1f);

            _nodePositionsDescrete [_vectCnt] = Vector3.Lerp (_nodePositionsDescrete [_vectCnt], _nodePositionsUpdated [_vectCnt], _lerpFactor);
            _nodePositionsDescrete [_vectCnt].z = 0f;
        }

        // The radius is measured after easing, so every layout call below follows the shape as
        // drawn, not the target.
        CalculateRadiuses ();

        UpdateShadow (_descreteRadius);
        UpdateTitleName (_descreteRadius);
        UpdateScoreLabel (_descreteRadius);
        UpdateBoostersRadius (_descreteRadius);

        HatUpdateHandler (_descreteRadius);
        TieUpdateHandler (_descreteRadius);

        // Copies the drawn nodes into the fan; each segment's third vertex stays at the local
        // origin.
        for (int _curveCounter = 0; _curveCounter < _bodySegments; _curveCounter++) 
        {
            int _index0 = _curveCounter * 3;
            int _index1 = _index0 + 1;
            int _index2 = _index0 + 2;

            _nodePositionsUpdated [_curveCounter].z = 0f;
            _nodePositionsUpdated [_curveCounter + 1].z = 0f;

            _vertices [_index0] = _nodePositionsDescrete [_curveCounter];
            _vertices [_index1] = _nodePositionsDescrete [_curveCounter + 1];
            _vertices [_index2] = new Vector3 (0f, 0f, 0f);
        }

        Color color = MicrobeSkinManager.GetPlayerColor(_model.AvatarColorIndex);

        // Alpha falls from 255 to 0 as the radius grows from 1.7 to 1.7 +
        // ShaderDeformationMaxRadius. For example, with a maximum of 4, radius 3.7 gives 127.5.
        // The value reaches the shader through vertex color.
        float _shaderAlpha = 255 - Mathf.Lerp(0, 255, Mathf.Clamp01((_actualRadius - 1.7f) / VisualConfig.Instance.ShaderDeformationMaxRadius));

        color.a = _shaderAlpha;

        if (_lastSettedShaderColor != color)
        {
            _lastSettedShaderColor = color;

            for (int i = 0; i < _vertices.Length; i++)
            {
                _colors [i] = color;
            }

            _mainMesh.colors = _colors;

            // The low-resolution mesh is read through MeshFilter.mesh, and every one of its
            // vertices gets the same color.
            Mesh tempMesh = mainMeshBig.gameObject.GetComponent<MeshFilter>().mesh;
            Color[] tempColors = new Color[tempMesh.vertices.Length];

            for (int i = 0; i < tempColors.Length; i++)
            {
                tempColors [i] = color;
            }

            tempMesh.colors = tempColors;
        }

        _mainMesh.vertices = _vertices;
        _shieldMesh.vertices = _vertices;

        if (_needRecalcMeshBounds )
        {
            _mainMesh.RecalculateBounds ();
            _shieldMesh.RecalculateBounds ();
        }

        _meshObject.transform.localPosition = Vector3.zero;
        // The shield sits 0.03 lower in z than the body mesh, at the same xy.
        _shieldObject.transform.localPosition = new Vector3 (0f, 0f, -0.03f);

        UpdateVisibility ();
        UpdateAvatarOverlay ();
    }
    /// <summary>
    /// Trigger exits and enters update the base class's collision list, which UpdateMeshData reads
    /// on its next run.
    /// </summary>
    private void OnTriggerExit2D (Collider2D hit)
    {
        CollisionRemove (hit.GetComponent<Model> (), false);
    }
    private void OnTriggerEnter2D (Collider2D hit)
    {
        CollisionAdd (hit.GetComponent<Model> (), false);
    }

    /// <summary>
    /// Positions and scales the smile sprite from the drawn radius. Its scale is capped by the x
    /// component of camera size times original scale times 0.25. It sits above the circle at radius
    /// plus half the sprite height (with 10% extra padding, except smile 6, which is shifted left),
    /// just past the hat's z.
    /// </summary>
    private void UpdateShadow (float radius)
    {
        if (_model.IsMicrobe () == false || radius <= 0f)
        {
            return;
        }

        Vector3 _newLocalPosition = Vector3.zero;

        Vector3 avaiableSize = Singleton<CameraBehaviour>.Instance.GetSize () * _shadowOriginalScale * 2f / 8f;
        Vector3 normalSize = _shadowOriginalScale * radius;

        // Only the x component is compared to choose between the capped size and the radius-scaled
        // size.
        if (normalSize.x > avaiableSize.x)
        {
            _smileObject.transform.localScale = avaiableSize;
            _newLocalPosition = _shadowOriginalPosition * avaiableSize.x;
        }
        else
        {
            _smileObject.transform.localScale = normalSize; ;
            _newLocalPosition = _shadowOriginalPosition * normalSize.x;
        }
        if(_currentSmileIndex == 6)
        {
            _newLocalPosition.y = radius + _smileRenderer.bounds.size.y / 2f;
            _newLocalPosition.x = -_smileRenderer.bounds.size.y / 2f * 1.2f;
        }
        else
        {
            _newLocalPosition.y = radius + _smileRenderer.bounds.size.y / 2f * 1.1f;
            _newLocalPosition.x = 0;
        }
        _newLocalPosition = new Vector3 (_newLocalPosition.x, _newLocalPosition.y, _zOffsetHat - 0.01f);
        _smileObject.transform.localPosition = _newLocalPosition;

        _newLocalPosition = _smileObject.transform.position;
        _smileObject.transform.position = _newLocalPosition;
    }

    /// <summary>
    /// The result is negative and grows in magnitude with size. For example, a non-spike with drawn
    /// radius 5 gets -0.5, while a spike with radius 5 gets -0.425.
    /// </summary>
    public void UpdateZOffset()
    {
        if (_model.IsSpike())
        {
            _zOffset = -1f * (_actualRadius * 0.85f / 10f);
        }
        else
        {
            _zOffset = -1f * (_descreteRadius / 10f);
        }
    }
    /// <summary>
    /// The Owner is dereferenced only for owned microbes, because ownerless ones have a null Owner.
    /// VIP owners get a distinct title color; everyone else gets white.
    /// </summary>
    public void SetupTitleName(string name)
    {
        if (_handleTitle)
        {
            _titleFont.text = name;
            bool vip = false;
            if (this._model != null && this._model.IsMicrobe() && !isMeBurp ())
            {
                vip = ((MicrobeBehaviour)this._model.Behavior).Owner.hasVip;
            }
            _titleFont.color = vip ? new Color32(0xff, 0x68, 0xf9, 0xff) : new Color32(0xff, 0xff, 0xff, 0xff);
        }
    }
    private void UpdateTitleName (float radius)
    {
        if (_handleTitle)
        {
            // The title's local offset and font size both scale with radius. GetMicrobTitleScale
            // receives radius divided by _descreteRadius, which is 1 when called from UpdateMeshes
            // with _descreteRadius.
            Vector3 _pos = _fontOriginalPositionTitle * radius;
            _pos.z = _zOffsetFont;
            _titleObject.transform.localPosition = _pos;

            float _size = radius * _fontOriginalSizeTitle;
            if (_model.Size > 0)
            {
                float tempScale = VisualConfig.Instance.GetMicrobTitleScale(radius / _descreteRadius);
                _titleFont.fontSize = _size * tempScale;
            }
            else
            {
                _titleFont.fontSize = _size;
            }
        }
    }
    /// <summary>
    /// The score shows only on the local player's own microbe, as its mass rounded to an integer.
    /// It uses the same radius scaling as the title.
    /// </summary>
    private void UpdateScoreLabel (float radius)
    {
        if (_handleTitle)
        {
            if (_model.IsMicrobe())
            {
                if (!((MicrobeBehaviour)_model.Behavior).IsMine)
                {
                    _scoreObject.SetActive(false);
                }
                else
                {
                    _scoreObject.SetActive(true);
                    Vector3 _pos = _fontOriginalPositionScore * radius;
                    _pos.z = _zOffsetFont;
                    _scoreObject.transform.localPosition = _pos;

                    float _size = radius * _fontOriginalSizeScore;
                    if (_model.Size > 0)
                    {
                        float tempScale = VisualConfig.Instance.GetMicrobTitleScale(radius / _descreteRadius);
                        _scoreFont.fontSize = _size * tempScale;
                    }
                    else
                    {
                        _scoreFont.fontSize = _size;
                    }

                    int mass = (int)Mathf.Round(_model.Mass);
                    _scoreFont.text = mass.ToString();
                }
            }
            else
            {
                _scoreObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Before the visual is initialized, only the index is stored on the model; SpawnObject
    /// reapplies it from IntegerIdentity. Spikes keep their existing material.
    /// </summary>
    public void SetupSkin(int index)
    {
        if (VisualInited)
        {
            if (_model.IsSpike() == false)
            {
                if (!isMeBurp())
                {
                    MeshRenderer meshRenderer = _meshObject.GetComponent<MeshRenderer>();
                    Material tempMaterial = MicrobeSkinManager.Instance.GetPlayerMaterial(index);

                    mainMeshBig.material = tempMaterial;
                    meshRenderer.material = tempMaterial;

                    // The title text cleared here is restored by the next call, which calls
                    // SetupTitleName for microbes when active is true.
                    SetupNickNameVisible(true);
                    SetMainObjectVisiblity(true, 1, VisibilityLevel.visible);
                }
                else
                {
                    SetupBurpSkin();
                }
            }
        }
        else
        {
            _model.IntegerIdentity = index;
        }
    }
    /// <summary>
    /// The material depends on mass: above DeadMinMass it uses the microbe material, otherwise the
    /// burp material. Both cases keep the body visible with no title.
    /// </summary>
    private void SetupBurpSkin()
    {
        if (VisualInited)
        {
            Material tempMaterial;

            if (_model.Mass > VisualConfig.Instance.DeadMinMass)
            {
                MeshRenderer meshRenderer = _meshObject.GetComponent<MeshRenderer>();
                tempMaterial = MicrobeSkinManager.Instance.MicrobeMaterial;

                mainMeshBig.material = tempMaterial;
                meshRenderer.material = tempMaterial;

                SetMainObjectVisiblity(true, 1, VisibilityLevel.visible);
                SetupNickNameVisible(false);
            }
            else
            {
                MeshRenderer meshRenderer = _meshObject.GetComponent<MeshRenderer>();
                tempMaterial = MicrobeSkinManager.Instance.BurpMaterial;

                mainMeshBig.material = tempMaterial;
                meshRenderer.material = tempMaterial;

                SetMainObjectVisiblity(true, 1, VisibilityLevel.visible);
                SetupNickNameVisible(false);
            }
        }
    }
    private void SetupNickNameVisible(bool visible)
    {
        // Clears the title text; SetMainObjectVisiblity(true) or SetupTitleName fills it again.
        _titleFont.text = string.Empty;
    }
    /// <summary>
    /// Returns all ring arrays to the original shape, hides the smile and shield, and resets the
    /// visibility and overlay state before the base class cleanup runs.
    /// </summary>
    public override void OnDestroy()
    {
        if (_nodePositionsOriginal != null)
        {
            _nodePositionsOriginal.CopyTo (_nodePositionsActual, 0);
            _nodePositionsOriginal.CopyTo (_nodePositionsUpdated, 0);
            _nodePositionsOriginal.CopyTo (_nodePositionsDescrete, 0);
        }

        if (_model != null && _model.IsMicrobe ())
        {
            _smileObject.SetActive (false);
        }

        SetShieldInvisible ();

        _visibilityLevel = VisibilityLevel.none;
        _avatarOverlayHas = false;
        _avatarOverlaySetted = false;

        base.OnDestroy ();
    }

    private void CalculateRadiuses ()
    {
        // Half the distance between node 0 and node _bodySegments / 2, which sit opposite each
        // other on the ring, times the texture fraction.
        _actualRadius = Vector3.Distance (_nodePositionsActual [0], _nodePositionsActual [_bodySegments / 2]) / 2f;
        _actualRadius = _actualRadius * GetUVTextSize();

        // For microbes with more than 8 segments, the drawn radius is the widest of four
        // diameters, starting at node indices 0, n/8, 2n/8 and 3n/8 with integer division. With 20
        // segments these are nodes 0, 2, 4 and 6, at 0°, 36°, 72° and 108°, paired with nodes 10,
        // 12, 14 and 16.
        if (_model.IsMicrobe() && _bodySegments > 8)
        {
            int _id = 0;
            float _rad = 0f;
            float _testRad = 0f;

            for (int i = 0; i < 4; i++)
            {
                _testRad = Vector3.Distance (_nodePositionsDescrete [_id], _nodePositionsDescrete [_id + _bodySegments / 2]) / 2f;

                if (_testRad > _rad)
                    _rad = _testRad;
                
                _id += _bodySegments / 8;
            }

            _descreteRadius = _rad * GetUVTextSize();
        }
        else
        {
            _descreteRadius = Vector3.Distance (_nodePositionsDescrete [0], _nodePositionsDescrete [_bodySegments / 2]) / 2f;
            _descreteRadius = _descreteRadius * GetUVTextSize();
        }
    }

    public void ShowSmile(int index)
    {
        // The index is stored even when no smile is shown, because UpdateShadow uses index 6 to
        // choose the smile's placement.
        this._currentSmileIndex = index;
        if (_model.IsMicrobe() && !isMeBurp())
        {
            _smileObject.SetActive(true);
            _smileRenderer.sprite = MicrobeSkinManager.Instance.GetSmileSprite(index);
            _smileCounter = 0f;
        }
    }

    /// <summary>
    /// Hides the smile once it has been active longer than the configured show time, measured in
    /// seconds of frame time.
    /// </summary>
    public void SmileUpdate()
    {
        if (_model.IsMicrobe() && _smileObject.activeInHierarchy)
        {
            _smileCounter += Time.deltaTime;
            if(_smileCounter > TalkButtonController.Instance._smileShowTime)
            {
                _smileObject.SetActive(false);
                _smileCounter = 0f;
            }
        }
    }

    /// <summary>
    /// Nothing changes until the behaviour reports whether it is local. An invisible local microbe
    /// stays shown but dimmed to the _blinkTimeout opacity. An invisible remote one has its mesh,
    /// title and hat deactivated. A visible one returns to full opacity. Each change is applied
    /// once per transition.
    /// </summary>
    private void UpdateVisibility()
    {
        if (!_model.IsMicrobe())
        {
            return;
        }

        if (_model.IsMicrobe () && !((MicrobeBehaviour)_model.Behavior).IsMineSeeted ())
        {
            return;
        }

        bool _isMine = ((MicrobeBehaviour)_model.Behavior).IsMine;

        bool _isInvisible = _model.IsMicrobe() && ((MicrobeBehaviour)_model.Behavior).IsInvisible;

        if (_isInvisible && _model.IsMicrobe () && !isMeBurp ())
        {
            if (_isMine && _visibilityLevel != VisibilityLevel.invisibleMine)
            {
                _visibilityLevel = VisibilityLevel.invisibleMine;
                SetMainObjectVisiblity(true, 0);
            }

            if (_isMine == false && _visibilityLevel != VisibilityLevel.invisibleNotMine)
            {
                _visibilityLevel = VisibilityLevel.invisibleNotMine;
                SetMainObjectVisiblity(false, 1);
            }
        }

        if (_isInvisible == false && _visibilityLevel != VisibilityLevel.visible)
        {
            _visibilityLevel = VisibilityLevel.visible;
            SetMainObjectVisiblity(true, 1);
        }
    }
    /// <summary>
    /// shader 1 means full opacity, anything else means the dimmed value. The hat is toggled only
    /// on other players' microbes. The low-resolution body is written through sharedMaterial, which
    /// Unity applies to every renderer using that material, while the main mesh uses its own
    /// instance.
    /// </summary>
    private void SetMainObjectVisiblity(bool active, int shader, VisibilityLevel l = VisibilityLevel.none)
    {
        _meshObject.SetActive (active);

        if (_model.IsMicrobe())
        {
            _titleObject.SetActive (active);
            if (((MicrobeBehaviour)_model.Behavior).IsMine == false)
            {
                _hatObject.SetActive (active);
            }

            if(active)
            {
                this.SetupTitleName(this._model.StringIdentity);
            }
        }

        _meshObject.GetComponent<MeshRenderer>().material.SetFloat(VISIBILITY_MATERIAL_TAG, shader == 1 ? 1 : _blinkTimeout);
        mainMeshBig.sharedMaterial.SetFloat(VISIBILITY_MATERIAL_TAG, shader == 1 ? 1 : _blinkTimeout);

        if (l != VisibilityLevel.none)
        {
            _visibilityLevel = l;
        }
    }

    /// <summary>
    /// Scales the booster container's offset and size with the drawn radius, and ticks the booster
    /// refresh timer once per frame.
    /// </summary>
    private void UpdateBoostersRadius (float radius)
    {
        if (_model.IsMicrobe ())
        {
            Vector3 _pos = _boosterOriginalPosition * radius;
            _pos.z = _zOffsetBooster;
            _boosterObject.transform.localPosition = _pos;

            _boosterObject.transform.localScale = _boosterOriginalSize * radius;

            UpdateBoosterData ();
        }
    }
    /// <summary>
    /// After a refresh, the timer restarts at 20 and counts down to -1, so an unforced refresh
    /// happens on every 21st call.
    /// </summary>
    public void UpdateBoosterData(bool force = false)
    {
        _boosterUpdateTimer--;

        if (_boosterUpdateTimer < 0 || force)
        {
            _boosterUpdateTimer = _boosterUpdateInterval;

            HandleUpdateBoosterData ();
        }
    }
    private void BoosterResetAll ()
    {
        foreach (PlayerVisualBooster booster in _boosters)
        {
            booster.HandleRemove ();
        }

        _boosters.Clear ();
    }
    /// <summary>
    /// Only other players' microbes show boosters. The icons are rebuilt when the count of showable
    /// bonuses changes; a change of types at the same count does not rebuild them.
    /// </summary>
    private void HandleUpdateBoosterData ()
    {
        if (_model.IsMicrobe () && ((MicrobeBehaviour)_model.Behavior).IsMine == false)
        {
            MicrobeBehaviour _behaviour = (MicrobeBehaviour) _model.Behavior;

            int _activeBoosters = 0;
            foreach (var _bonus in _behaviour.ActiveBonuses)
            {
                if (BoosterPanelController.Instance.CanShowIcon(_bonus.Type))
                    _activeBoosters ++;
            }

            if (_boosters.Count != _activeBoosters)
            {
                BoosterResetAll ();
                foreach (var _bonus in _behaviour.ActiveBonuses)
                {
                    if (BoosterPanelController.Instance.CanShowIcon(_bonus.Type))
                    {
                        GameObject obj = _boosterPrefab.Spawn ();
                        obj.transform.parent = _boosterObject.transform;
                        obj.transform.localScale = new Vector3 (1f, 1f, 1f);

                        PlayerVisualBooster booster = obj.GetComponent<PlayerVisualBooster> ();
                        booster.Setup (_bonus.Type);
                        _boosters.Add (booster);
                    }
                }
            }

            // Centers the icons around 0. With p = 1, two icons start at -(1 - 0.5) = -0.5 and sit
            // at -0.5 and 0.5; three start at -1 and sit at -1, 0 and 1. The integer division
            // happens before multiplying by the padding.
            float _start;
            if (_activeBoosters % 2 == 0)
            {
                _start = -(_activeBoosters / 2 * _boostersPaddings - _boostersPaddings * 0.5f);
            }
            else
            {
                _start = -((_activeBoosters - 1) / 2 * _boostersPaddings);
            }

            foreach (PlayerVisualBooster booster in _boosters)
            {
                booster.UpdateXPosition ( _start );
                _start = _start + _boostersPaddings;
            }
        }
        else if(_boosters.Count != 0)
        {
            BoosterResetAll ();
        }
    }

    private void HatUpdateHandler (float radius)
    {
        if (_model.IsMicrobe () && !isMeBurp())
        {
            int hat = ((MicrobeBehaviour)_model.Behavior).GetHat();

            string s_hat = hat <= 0 ? "0" : $"{hat}";

            // A valid hat is requested only when it changes. The sprite is cleared first while the
            // remote load is pending, and a frame after the hat goes.
            if (s_hat != _lastHatType && s_hat != "0" && DefinitionsManager.Instance.hatsDefinitions.hats.ContainsKey(s_hat))
            {
                this._hatRenderer.sprite = null;
                SpriteRemoteManager.SetupRemoteSprite(DefinitionsManager.Instance.hatsDefinitions.hats[s_hat].image, OnHatTextureLoaded);
            }
            else if (_lastHatType == "0")
            {
                _hatRenderer.sprite = null;
            }
            // Updated on every call, including for ids that have no definition.
            _lastHatType = s_hat;

            Vector3 _persPos = Vector3.zero;
            // The hat sits at the top edge, lowered by 15% of its sprite height and shifted left
            // by half its width. Its scale is radius / 90 times the original.
            _persPos.y = radius - _hatRenderer.bounds.size.y * 0.15f;
            _persPos.x = -_hatRenderer.bounds.size.x / 2f;
            _persPos.z = _zOffsetHat;

            _hatObject.transform.localPosition = _persPos;
            _hatObject.transform.localScale = _hatOriginalScale * radius / 90f;

            // The hat is shown only while the visibility state is visible.
            if (_hatObject.GetActive () == false && _visibilityLevel == VisibilityLevel.visible)
                _hatObject.SetActive (true);
        }
        else if (_hatObject != null && _hatObject.GetActive ())
        {
            _hatObject.SetActive (false);
        }
    }

    private void OnHatTextureLoaded(Sprite texture, string url)
    {
        this._hatRenderer.sprite = texture;
    }

    private void TieUpdateHandler(float radius)
    {
        if (_model.IsMicrobe() && !isMeBurp())
        {
            int tie = ((MicrobeBehaviour)_model.Behavior).GetTie();

            string s_tie = tie <= 0 ? string.Empty : $"{tie}";

            // Unlike the hat, _lastTieType changes only when a load starts, so ids with no
            // definition leave the last loaded tie id in place.
            if (s_tie != _lastTieType && !string.IsNullOrEmpty(s_tie) && DefinitionsManager.Instance.tiesDefinitions.ties.ContainsKey(s_tie))
            {
                _lastTieType = s_tie;
                this._tieRenderer.sprite = null;
                SpriteRemoteManager.SetupRemoteSprite(DefinitionsManager.Instance.tiesDefinitions.ties[s_tie].imageURL, OnTieTextureLoaded);
            }
            else if (string.IsNullOrEmpty(_lastTieType))
            {
                _tieRenderer.sprite = null;
            }

            Vector3 persPos = Vector3.zero;
            // The tie hangs below the circle's bottom edge by tiePositionFactor1 of its sprite
            // height, shifted left by its width divided by tiePositionFactor2.
            persPos.y = -(radius + _tieRenderer.bounds.size.y * tiePositionFactor1);
            persPos.x = -_tieRenderer.bounds.size.x / tiePositionFactor2;
            persPos.z = _zOffsetTie;

            _tieObject.transform.localPosition = persPos;
            _tieObject.transform.localScale = _tieOriginalScale * radius / tiePositionFactor3;

            if (_tieObject.GetActive() == false && _visibilityLevel == VisibilityLevel.visible)
                _tieObject.SetActive(true);
        }
        else if (_tieObject != null && _tieObject.GetActive())
        {
            _tieObject.SetActive(false);
        }
    }

    private void OnTieTextureLoaded(Sprite texture, string url)
    {
        this._tieRenderer.sprite = texture;
    }

    /// <summary>
    /// Turning the blink on restarts its timer. Turning it off immediately restores full opacity.
    /// </summary>
    public void SetupInvulnerable(bool value)
    {
        _blink = value;

        if (_blink)
        {
            _blinkTime = 0f;
        }
        else
        {
            SetupBlinkState(false);
        }
    }
    private void SetupBlinkState (bool state)
    {
        // The dim phase writes _blinkTimeout as the opacity value and the full phase writes 1, on
        // both body renderers' material instances.
        _meshObject.GetComponent<MeshRenderer>().material.SetFloat(VISIBILITY_MATERIAL_TAG, state ? _blinkTimeout : 1);
        mainMeshBig.material.SetFloat(VISIBILITY_MATERIAL_TAG, state ? _blinkTimeout : 1);
    }
    /// <summary>
    /// Toggles between dim and full each time more than _blinkTimeout seconds have built up. The
    /// phase timer starts at zero, with no catch-up for long frames.
    /// </summary>
    private void UpdateInvulnerable ()
    {
        if (_blink)
        {
            _blinkTime += Time.deltaTime;

            if (_blinkTime > _blinkTimeout)
            {
                _blinkTime = 0f;

                _blinkTrigger = !_blinkTrigger;

                SetupBlinkState (_blinkTrigger);
            }
        }
    }

    /// <summary>
    /// Once the behaviour reports whether it is local, the shield is reapplied only when the
    /// overlay flag changes.
    /// </summary>
    private void UpdateAvatarOverlay()
    {
        if (_model.IsMicrobe() && ((MicrobeBehaviour) this._model.Behavior).IsMineSeeted())
        {
            _avatarOverlayHas = ((MicrobeBehaviour) this._model.Behavior).IsHasOverlay;
            if (_avatarOverlayHas != _avatarOverlaySetted)
            {
                _avatarOverlaySetted = _avatarOverlayHas;
                SettupAvatarOverlay();
            }
        }
    }

    /// <summary>
    /// The overlay material is obtained through a callback; the shield is activated and given that
    /// material inside it. Clearing the overlay hides the shield and resets both flags.
    /// </summary>
    public void SettupAvatarOverlay()
    {
        if (VisualInited && !isMeBurp())
        {
            if (_avatarOverlaySetted)
            {
                ((MicrobeBehaviour)this._model.Behavior).GetOverlayMaterial((m) =>
                {
                    this._shieldObject.SetActive(true);
                    this._shieldObject.GetComponent<MeshRenderer>().material = m;
                } );
            }
            else
            {
                this.SetShieldInvisible();
            }
        }
    }

    /// <summary>
    /// Each object is touched only when the reference is non-null. The mesh object is placed under
    /// this transform, and both overlay flags are cleared, so the next UpdateAvatarOverlay compares
    /// against "no overlay".
    /// </summary>
    public void SetShieldInvisible ()
    {        
        if (_shieldObject != null)
        {
            _shieldObject.SetActive (false);
        }

        if (_meshObject != null)
        {
            _meshObject.transform.parent = this.transform;
        }

        _avatarOverlayHas = false;
        _avatarOverlaySetted = false;
    }
}
