/*
 * Tracks which microbes touch each other, spikes and walls so their visuals can deform. It also
 * shows or hides the notice that a bonus under the player's microbes cannot be taken. Update runs
 * the bonus check first. Then, when deformation is enabled and the throttle allows, it rechecks
 * stored contact pairs, tests each microbe against walls, and searches new partners for microbes
 * not yet handled. Stored pairs live in a static list that RemoveObjectFromCollisionList also
 * edits, and CheckCurrentCollision reads static scratch fields its caller must fill first.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Server;
using UnityEngine;
using Debug = UnityEngine.Debug;
public class CollisionMng:Singleton<CollisionMng>
{
 /// <summary>
 /// Seconds the notice stays after the last contact before HideBonusCollidingMsg may hide it;
 /// compared with time summed from Time.deltaTime.
 /// </summary>
 private const float _notifyTimeout = 1.5f;
 /// <summary>
 /// Scratch positions and sizes of the two models being compared; every caller sets all four before
 /// calling CheckCurrentCollision.
 /// </summary>
 private static Vector2 _coll1Pos;
 private static Vector2 _coll2Pos;
 private static float _coll1Size;
 private static float _coll2Size;
 private static Model _collCurrent;
 private static Model _collChecking;
 /// <summary>
 /// Contact pairs found by Update; Key is the microbe that found the contact and whose visual got
 /// CollisionAdd, Value is the other microbe or spike.
 /// </summary>
 private static List<KeyValuePair<Model, Model>> _collPairs = new List<KeyValuePair<Model, Model>>();
 /// <summary>
 /// Remembers that the previous Update saw deformation disabled, so visuals are cleared only on the
 /// first disabled call.
 /// </summary>
 private static bool _lastItterationDefDisabled = false;
 private static int bonusIterationCounter = 0;
 private static int heroLevel = 0;
 /// <summary>
 /// Seconds since the notice was last shown, counted only while _notifyHandle is true.
 /// </summary>
 private static float _notifyTime = 0;
 private static bool _notifyHandle = false;
 
 private static bool bonusCollidingMsgShowed = false;
 
 /// <summary>
 /// Counts Update calls since the last deformation pass.
 /// </summary>
 private int _updateCounter;
 
    public List<Model> _wallModels = new List<Model>();
 
    /// <summary>
    /// МЕТОД ЗАПРОШЕН СЕРВЕРОМ. ИЗМЕНЕНИЕ ЗАПРЕЩЕНО
    /// </summary>
    public static void RemoveObjectFromCollisionList(Model m_)
    {
	    // Every pair naming m_ on either side is undone on both visuals; i is stepped back after
	    // RemoveAt so the element shifted into slot i is not skipped.
	    for (int i = 0; i < _collPairs.Count; i++)
	    {
	        if(_collPairs[i].Key != m_ && _collPairs[i].Value != m_)
	            continue;
	        
	        _collPairs[i].Value.Visual.CollisionRemove(_collPairs[i].Key, false);
	        _collPairs[i].Key.Visual.CollisionRemove(_collPairs[i].Value, false);
            // m_'s own collision list is cleared only when it appears in at least one pair.
            m_.Visual.ClearCollisionList();
		    _collPairs.RemoveAt(i);
		    i--;
	    }
    }
    
    private static bool CheckCurrentCollision()
    {
        // Contact means centres no farther apart than 90% of the summed sizes: sizes 2 and 3 give
        // a limit of 4.5, so a distance of 4.6 fails.
        if (Vector2.Distance(_coll1Pos, _coll2Pos) > (_coll1Size + _coll2Size)*0.9f)
            return false;
        
        // Models whose sizes differ by more than the configured percent never count as touching,
        // however close they are.
        if (GeometryCore.GetPercencentDiffBtwTwoValues(_coll1Size,_coll2Size )  >
            Singleton<VisualConfig>.Instance.MictobeDeformationMaxReadiusDiffetencePercent)
            return false;
        
        return true;
    }
    
    private static void HandleBonusCollisions()
    {
        
        // The timer runs only after a notice is shown, and each new notice resets it, so hiding
        // happens 1.5 seconds after the last contact.
        if (_notifyHandle)
            _notifyTime += Time.deltaTime;
        
        bonusIterationCounter++;
        bonusIterationCounter = 0;
        
        // With no bonuses left, the notice is still hidden only once its timeout has passed.
        if (GameObjectFactory._bonusBehaviours.Count == 0)
        {
            HideBonusCollidingMsg();
            return;
        }
        
        if(Singleton<Hero>.Instance.CurrentLevel == null)
            return;
        
        // The level drops by one while round experience is valid, the game has started and the
        // round's maximum experience is reached. For example, level 5 becomes 4, so a bonus with
        // minLevel 5 is refused.
        heroLevel = Singleton<Hero>.Instance.CurrentLevel.Number;
        if (Singleton<Hero>.Instance.GameRoundExperience.IsValid && Singleton<Hero>.Instance.GetIsGameStarted() && Singleton<Hero>.Instance.HasMaxExperienceInGameRound)
        {
            heroLevel--;
        }
        
        foreach (var element in GameObjectFactory._bonusBehaviours)
        {
            BonusBehavior bonus = (BonusBehavior)element.Value.Model.Behavior;
            
            // The first bonus above the hero's level that lies under a player microbe shows the
            // notice with its minLevel and ends the check; levels above MaxBonusLevel skip this
            // test.
            if (heroLevel <= BonusConfigMng.MaxBonusLevel && bonus.minLevel > heroLevel && CheckPointCollideWithHero(element.Value.Model.Position))
            {
                bonusCollidingMsgShowed = true;
                Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.showCannotBonus,
                    new object[1]{ ((BonusBehavior)element.Value.Model.Behavior).minLevel });

                _notifyHandle = true;
                _notifyTime = 0f;
                
                return;
            }
            else
            { 
                // A diamond under the hero shows the notice without arguments unless IsInHat is
                // true; either way the method returns, so the notice is not hidden while a diamond
                // is touched.
                if (bonus.IsDiamond() && CheckPointCollideWithHero(element.Value.Model.Position))
                {
                    if(!Singleton<PlayerModelManager>.Instance.hatsModel.IsInHat())
                    { 
                        bonusCollidingMsgShowed = true;
                        Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.showCannotBonus,null);
                        _notifyHandle = true;
                        _notifyTime = 0f;
                    }
                    return;
                }
            }
        }
        // Reached only when no bonus qualified.
        HideBonusCollidingMsg();
        
    }

    static void HideBonusCollidingMsg()
    {
        if (bonusCollidingMsgShowed && _notifyTime > _notifyTimeout)
        {
            _notifyHandle = false;
            bonusCollidingMsgShowed = false;
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.hideCannotBonus, null);
        }
    }

    static bool CheckPointCollideWithHero( Vector2 point)
    {
        // A point touches when it lies within 1.1 times any player microbe's size from that
        // microbe's position: size 10 gives radius 11.
        for (int i = 0; i < Singleton<GameObjectFactory>.Instance.PlayerMicrobes.Count; i++)
            if(GeometryCore.IsPointInCircle(Singleton<GameObjectFactory>.Instance.PlayerMicrobes[i].Model.Position,
                Singleton<GameObjectFactory>.Instance.PlayerMicrobes[i].Model.Size*1.1f,
                point))
                    return true;
                
        return false;
    }
   
    public void Update()
    {
        // The bonus check runs on every call, before the disabled and throttle exits.
        HandleBonusCollisions();
        if (Singleton<VisualConfig>.Instance.IsDeformationDisabled)
        {
            // Pairs are dropped here without CollisionRemove; visuals are wiped with
            // ClearCollisionList instead, only on the first disabled call.
            if (_collPairs.Count > 0)
                _collPairs.Clear();

            if (!_lastItterationDefDisabled)
            {
                foreach (var elementMicrobe in GameObjectFactory._microbeBehaviours)
                {
                    elementMicrobe.Value.Model.Visual.ClearCollisionList();
                }
            }

            _lastItterationDefDisabled = true;
            return;
        }

        _lastItterationDefDisabled = false;
            
        // With DeformationUpdateRate 3, the first and second calls return here, and the third runs
        // the pass and resets the counter.
        _updateCounter++;
        if (_updateCounter < Singleton<VisualConfig>.Instance.DeformationUpdateRate)
            return;

        _updateCounter = 0;

        bool isDefMicrobeDisabled = Singleton<VisualConfig>.Instance.IsDeformationMicrobeDisabled;

        foreach (var elementMicrobe in GameObjectFactory._microbeBehaviours)
        {
            // A microbe with _collisionHandled true is kept out of the partner search below but
            // still tests walls.
            if(isDefMicrobeDisabled)
            {
                elementMicrobe.Value.Model._collisionHandled = true;
                
                // Empties the pairs on the first microbe only, always removing index 0 and undoing
                // just the Key side; later microbes find the list empty.
                if (_collPairs.Count > 0)
                    for (int verIndex = 0, count = _collPairs.Count; verIndex < count; verIndex++)
                    {
                        _collPairs[0].Key.Visual.CollisionRemove(_collPairs[0].Value, false);
                        _collPairs.RemoveAt(0);
                    }
            }
            else
            {
                elementMicrobe.Value.Model._collisionHandled = false;
            }   
        }
        
	    // Stored pairs are re-tested against current positions and sizes and dropped once apart.
	    // Every Key is marked handled, even when its pair was dropped, so it searches no new
	    // partners in this pass.
	    for (int i = 0; i < _collPairs.Count; i++)
	    {
		    _collCurrent = _collPairs[i].Key;
		    _coll1Pos = _collCurrent.Position;
		    _coll1Size = _collCurrent.Size;

		    _collChecking = _collPairs[i].Value;
		    _coll2Pos = _collChecking.Position;
		    _coll2Size = _collChecking.Size;
	    
		    if (!CheckCurrentCollision())
		    {
			    _collCurrent.Visual.CollisionRemove(_collChecking, false);
			    _collPairs.RemoveAt(i);
			    i--;
		    }

		    _collCurrent._collisionHandled = true;
	    }
	    

        foreach (var elementMicrobe in GameObjectFactory._microbeBehaviours)
        {
            _collCurrent = elementMicrobe.Value.Model;
            _coll1Pos = _collCurrent.Position;
            _coll1Size =  _collCurrent.Size;
            
            // Non-microbe models in the microbe dictionary are skipped entirely.
            if (!_collCurrent.IsMicrobe())
                continue;

            //проверка на коллизию со стенов
            for (int j = 0; j < _wallModels.Count; j++)
            {
                // Each wall's visual must be a VisualWall with at least two collision points. The
                // segment between them is tested against a circle of the microbe's size, and the
                // contact is added or removed, with the wall flag true, on every pass.
                VisualWall vw = (VisualWall)_wallModels[j].Visual;
                if (GeometryCore.IsLineCollideCircle(_collCurrent.Position,
                    _collCurrent.Size, vw._collisionPoints[0], vw._collisionPoints[1]))
                {
                    _collCurrent.Visual.CollisionAdd(_wallModels[j], true);
                }
                else
                {
                    _collCurrent.Visual.CollisionRemove(_wallModels[j], true);
                }
            }
            
		    // Microbes already holding a pair, or every microbe when microbe deformation is off,
		    // skip the partner search.
		    if(_collCurrent._collisionHandled)
		        continue;
		    
            // Each unhandled microbe compares itself with every other microbe; two unhandled
            // microbes in contact each store their own pair, one with each as Key.
            foreach (var elementMicrobe2 in GameObjectFactory._microbeBehaviours)
            {
                _collChecking = elementMicrobe2.Value.Model;
                if(_collChecking == _collCurrent)
                    continue;
                
                _coll2Pos = _collChecking.Position;
                _coll2Size =  _collChecking.Size;
                
                if (CheckCurrentCollision())
                {
                    _collCurrent.Visual.CollisionAdd(_collChecking, false);

                    _collPairs.Add(new KeyValuePair<Model, Model>(_collCurrent, _collChecking));
      
                }
                
            }
            
            // Spikes never search on their own, so spike pairs always have the microbe as Key.
            foreach (var elementSpike in GameObjectFactory._spikeBehaviours)
            {
                _collChecking = elementSpike.Value.Model;
                
                _coll2Pos = _collChecking.Position;
                _coll2Size =  _collChecking.Size;

                if (CheckCurrentCollision())
                {
                    _collCurrent.Visual.CollisionAdd(_collChecking, false);

                    _collPairs.Add(new KeyValuePair<Model, Model>(_collCurrent, _collChecking));
                }
            }

        }
    }
}
