/*
 * Tracks the hero's place, capped at 99, and keeps the lowest place ever set as the best place.
 */
using UnityEngine;

public class HeroPlaceManager
{
  private short _heroPlace;

  public short BestPlace { get; protected set; }

  public HeroPlaceManager()
  {
    ResetBestPlace();
  }

  public short HeroPlace
  {
    get
    {
      // A stored place of 99 or more reads as a random place from 20 to 97, because Unity's
      // integer Range excludes its maximum.
      if (this._heroPlace >= 99)
        return (short) Random.Range(20, 98);
      return this._heroPlace;
    }
    set
    {
      if (value < 99)
        this._heroPlace = value;
      else
        this._heroPlace = 99;
      if (this.BestPlace <= this._heroPlace)
        return;
      this.BestPlace = this._heroPlace;
    }
  }

  public void ResetBestPlace()
  {
    this.BestPlace = 99;
    this.HeroPlace = 99;
  }
}
