/*
 * Holds the game state of one object on the field, such as its type, position, size, mass and
 * identity values, and passes changes on to its Visual component. Awake looks up the sibling
 * Visual and Behavior components, so any setter that calls Visual needs Awake to have run first.
 * Each identity setter refreshes the skin, title or bullet angle only when the value actually
 * changed and the type fits; for microbes, the visual must also be inited. OnCreate and Destroy
 * clear the boosts around each use, and Destroy hands the game object to Recycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Model : MonoBehaviour
{
  public ModelType Type;
  private Vector2 _position;
  private Vector3 _position3d;
  [SerializeField]
  private int _integerIdentity;
  private float _floatIdentity;
  [SerializeField]
  private int _avatarColorIndex;
  private Visual _visual;
  private Behavior _behaviour;
  [SerializeField]
  private List<int> _boosts;
  public bool _collisionHandled;
  private float _size = -1f;
  [SerializeField]
  private string _stringIdentity = string.Empty;

  public Visual Visual
  {
    get
    {
      return this._visual;
    }
  }

  public Behavior Behavior
  {
    get
    {
      return this._behaviour;
    }
  }

  public List<int> Boosts
  {
    get
    {
      return this._boosts;
    }
    set
    {
      // Assigning the same list reference does nothing; a different list, including null, triggers
      // a booster refresh when a visual is present.
      if (this._boosts == value)
        return;
      this._boosts = value;
      if (!this._visual)
        return;
      ((VisualCircle) this._visual).UpdateBoosterData(true);
    }
  }

  public void Awake()
  {
    this._visual = this.GetComponent<Visual>();
    this._behaviour = this.GetComponent<Behavior>();
  }

  public Vector2 Position
  {
    get
    {
      return this._position;
    }
    set
    {
      this._position = value;
      // The 3D copy is kept in step with z fixed at 0, so Position3d can be read without any
      // conversion.
      this._position3d = new Vector3(value.x, value.y, 0.0f);
      this.Visual.OnPositionChanged();
    }
  }

  public Vector3 Position3d
  {
    get
    {
      return this._position3d;
    }
  }

  public float Mass { get; protected set; }

  public float Size
  {
    get
    {
      return this._size;
    }
    set
    {
      // Setting an unchanged size returns early, so neither Mass nor the visual is touched.
      if (value == this._size)
        return;
      this._size = value;
      // A size of zero or below is logged and replaced by 1, which gives a mass of 0.01.
      if (this._size <= 0f)
      {
        Debug.LogWarning("Trying to set size = " + this._size);
        this._size = 1f;
      }
      // Mass grows with the square of size: a size of 20 gives 20 * 20 / 100 = 4.
      this.Mass = (float) ((double) this._size * (double) this._size / 100.0);
      this.Visual.OnSizeChanged();
    }
  }

  public int IntegerIdentity
  {
    get
    {
      return this._integerIdentity;
    }
    set
    {
      // The flag records whether the value changed before the field is overwritten, so the skin is
      // rebuilt only for a real change on a microbe whose visual is inited.
      bool flag = false;
      if (this._integerIdentity != value)
        flag = true;
      this._integerIdentity = value;
      if (!flag || !(this.IsMicrobe() & this.Visual.VisualInited))
        return;
      ((VisualCircle) this.Visual).SetupSkin(this._integerIdentity);
    }
  }

  public int AvatarColorIndex
  {
    get
    {
      return this._avatarColorIndex;
    }
    set
    {
      bool flag = false;
      if (this._avatarColorIndex != value)
        flag = true;
      this._avatarColorIndex = value;
      // A changed color index rebuilds the skin from the integer identity, which presumably picks
      // up the new index as well.
      if (!flag || !(this.IsMicrobe() & this.Visual.VisualInited))
        return;
      ((VisualCircle) this.Visual).SetupSkin(this._integerIdentity);
    }
  }

  public string StringIdentity
  {
    get
    {
      return this._stringIdentity;
    }
    set
    {
      bool flag = false;
      if (this._stringIdentity != value)
        flag = true;
      this._stringIdentity = value;
      if (!flag || !(this.IsMicrobe() & this.Visual.VisualInited))
        return;
      ((VisualCircle) this.Visual).SetupTitleName(this._stringIdentity);
    }
  }

  public float FloatIdentity
  {
    get
    {
      return this._floatIdentity;
    }
    set
    {
      bool flag = false;
      // Changes of about 0.0001 or less count as no change, so tiny float differences do not
      // rotate the bullet again.
      if (System.Math.Abs(this._floatIdentity - value) > 9.99999974737875E-05)
        flag = true;
      this._floatIdentity = value;
      if (!flag || !this.IsBullet())
        return;
      ((VisualBullet) this.Visual).UpdateAngle(this._floatIdentity);
    }
  }

  public bool IsFood()
  {
    return this.Type == ModelType.Food;
  }

  public bool IsWall()
  {
    return this.Type == ModelType.Wall;
  }

  public bool IsMicrobe()
  {
    return this.Type == ModelType.Microbe;
  }

  public bool IsSpike()
  {
    return this.Type == ModelType.Spike;
  }

  public bool IsBurp()
  {
    return this.Type == ModelType.Burp;
  }

  public bool IsBonus()
  {
    return this.Type == ModelType.Bonus;
  }

  public bool IsBullet()
  {
    return this.Type == ModelType.Bullet;
  }

  public void OnCreate()
  {
    this._boosts = null;
    this.Visual.OnCreate();
  }

  public void Destroy()
  {
    this._boosts = null;
    this.Visual.OnDestroy();
    this.Behavior.OnDestroy();
    this.gameObject.Recycle();
  }

  public void ResetIdentitys()
  {
    // Boosts goes through its setter so the visual can refresh, while the other fields are written
    // directly and skip their skin, title and angle updates.
    this.Boosts = null;
    this._avatarColorIndex = 0;
    this._integerIdentity = 0;
    this._stringIdentity = string.Empty;
    this._floatIdentity = 0.0f;
  }
}
