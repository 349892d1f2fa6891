/*
 * Base view component for a Model: it stores the collision and real radii, an inited flag, and
 * lists of the models it is currently touching. Subclasses override the size and position hooks
 * that Model calls. On destroy, this visual removes its own model from every partner's collision
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Visual : MonoBehaviour
{
  private float _collisionRadius;
  private float _realRadius;
  private bool _visualInited;
  protected List<Model> _collisionList = new List<Model>();
  protected List<Model> _collisionWallList = new List<Model>();

  protected Model _model { get; private set; }

  public float CollisionRadius
  {
    get
    {
      return this._collisionRadius;
    }
    set
    {
      this._collisionRadius = value;
    }
  }

  public float RealRadius
  {
    get
    {
      return this._realRadius;
    }
    set
    {
      this._realRadius = value;
    }
  }

  public bool VisualInited
  {
    get
    {
      return this._visualInited;
    }
    set
    {
      this._visualInited = value;
    }
  }

  protected virtual void Awake()
  {
    this._model = this.GetComponent<Model>();
  }

  public virtual void OnSizeChanged()
  {
  }

  public virtual void OnPositionChanged()
  {
  }

  public void CollisionAdd(Model model_, bool isWall = false)
  {
    if (isWall)
    {
      // At most two walls are tracked, and a wall already in the list is not added again; each
      // accepted wall also goes into the general list.
      if (this._collisionWallList.Count >= 2)
        return;
      for (int index = 0; index < this._collisionWallList.Count; ++index)
      {
        if (this._collisionWallList[index] == model_)
          return;
      }
      this._collisionList.Add(model_);
      this._collisionWallList.Add(model_);
    }
    else
      this._collisionList.Add(model_);
  }

  public void CollisionRemove(Model model_, bool isWall = false)
  {
    if (isWall)
    {
      if (this._collisionWallList.Count == 0)
        return;
      // A wall is removed from both lists only if it is found among the tracked walls.
      for (int index = 0; index < this._collisionWallList.Count; ++index)
      {
        if (this._collisionWallList[index] == model_)
        {
          this._collisionList.Remove(model_);
          this._collisionWallList.Remove(model_);
        }
      }
    }
    else
      this._collisionList.Remove(model_);
  }

  public void ClearCollisionList()
  {
    this._collisionList.Clear();
    this._collisionWallList.Clear();
  }

  public void OnCreate()
  {
  }

  public virtual void OnDestroy()
  {
    if (this._collisionList == null)
      return;
    // Each partner drops this model from its own list, so no other visual keeps this object after
    // it is destroyed.
    for (int index = 0; index < this._collisionList.Count; ++index)
      this._collisionList[index].Visual.CollisionRemove(this._model, false);
  }
}
