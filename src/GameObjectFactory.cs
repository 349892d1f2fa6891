/*
 * Creates and destroys microbes, food, spikes, bonuses and bullets by id, spawning their prefabs
 * under container objects. It keeps them in static dictionaries that other classes, such as
 * CollisionMng, read directly. Every destroy path ends in ProcessDestroyBehaviour, which either
 * destroys the model at once or, when a killer id resolves, sends it toward the killer and plays
 * sounds for the player's kills. CreateMicrobe and ProcessDestroyMicrobe also update
 * PlayerMicrobes and notify the bonus listener and score controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public sealed class GameObjectFactory : Singleton<GameObjectFactory>
{
	/// <summary>
	/// Live entities by id; microbes, bullets and spikes use int keys, food and bonuses uint keys.
	/// Add throws on a duplicate id, so an id must be destroyed before it is created again.
	/// </summary>
	public static readonly Dictionary<int, MicrobeBehaviour> _microbeBehaviours = new Dictionary<int, MicrobeBehaviour>();
	public static readonly Dictionary<int, BulletBehavior> _bulletBehaviours = new Dictionary<int, BulletBehavior>();
	public static readonly Dictionary<uint, FoodBehaviour> _foodBehaviours = new Dictionary<uint, FoodBehaviour>();
	public static readonly Dictionary<uint, BonusBehavior> _bonusBehaviours = new Dictionary<uint, BonusBehavior>();
	public static readonly Dictionary<int, SpikeBehaviour> _spikeBehaviours = new Dictionary<int, SpikeBehaviour>();
	
	[HideInInspector]
	public AutoAimBehaviour _autoAimBehaviour;
	[HideInInspector]
	public QuestAimBehaviour _questAimBehaviour;
	
	[SerializeField] private GameObject BulletPrefab;
	[SerializeField] private GameObject MicrobePrefab;
	[SerializeField] private GameObject FoodPrefab;
	[SerializeField] private GameObject SpikePrefab;
	[SerializeField] private GameObject BonusPrefab;
	[SerializeField] private GameObject AutoAimPrefab;
	[SerializeField] private GameObject QuestAimPrefab;

	[SerializeField] private GameObject _microbContainer;
	[SerializeField] private GameObject _foodContainer;
	[SerializeField] private GameObject _spikeContainer;
	[SerializeField] private GameObject _bonusContainer;
	[SerializeField] private GameObject _bulletContainer;
	[SerializeField] private GameObject _autoAimContainer;

	/// <summary>
	/// The player's own microbes, which CollisionMng reads to test bonuses against the hero.
	/// </summary>
	public readonly List<MicrobeBehaviour> PlayerMicrobes = new List<MicrobeBehaviour>();

	/// <summary>
	/// Reusable key buffers for batch removals; the int buffer is shared by microbes and spikes and
	/// is cleared after each use.
	/// </summary>
	private readonly List<uint> _uintKeysForRemove = new List<uint>();
	private readonly List<int> _intKeysForRemove = new List<int>();

	public delegate bool BulletPredicate(BulletBehavior behavior);
	public delegate void BulletVoidPredicate(BulletBehavior behavior);

	public delegate bool MicrobePredicate(MicrobeBehaviour behavior);
	public delegate void MicrobeVoidPredicate(MicrobeBehaviour behavior);

	public delegate bool SpikePredicate(SpikeBehaviour behavior);

	private void ProcessDestroyBullet(BulletBehavior behaviour, int killerId = 0)
	{
		// Marks the bullet dead before the shared destroy path.
		behaviour.IsDead = true;
		ProcessDestroyBehaviour(behaviour, killerId);
	}

	private void ProcessDestroyMicrobe(MicrobeBehaviour behaviour, int killerId = 0)
	{
	    // Contact pairs are undone first so CollisionMng stops comparing against this model.
	    CollisionMng.RemoveObjectFromCollisionList(behaviour.Model);
	    
		behaviour.IsDead = true;

		// PlayerMicrobes is shrunk before the listener runs, so it receives the remaining microbes
		// along with the destroyed one.
		if (behaviour.IsMine)
		{
			PlayerMicrobes.Remove(behaviour);
			ChangeBonusListener.Instance.OnDestroyPlayerMicrobe(PlayerMicrobes, behaviour);
			Singleton<ScoreController>.Instance.SetNeedRefreshCounter();
		}
			
		ProcessDestroyBehaviour(behaviour, killerId);
	}
	
	private TransformableBehaviour FindKiller(int killerId)
	{
		// Positive ids name microbes, others name spikes: 12 looks in the microbe dictionary, -3
		// in the spike dictionary. An unknown id gives null.
		bool isMicrobe = killerId > 0;

		if (isMicrobe)
		{
			MicrobeBehaviour mb;
			if (_microbeBehaviours.TryGetValue(killerId, out mb))
				return mb;
		}
		else
		{
			SpikeBehaviour spike;
			if (_spikeBehaviours.TryGetValue(killerId, out spike))
				return spike;
		}

		return null;
	}

	private void ProcessDestroyBehaviour(Behavior behaviour, int killerId = 0)
	{
		if (killerId != 0)
		{
			// An id that no longer resolves falls back to destroying the model in place.
			TransformableBehaviour killerBehavior = FindKiller(killerId);

			if (killerBehavior == null)
			{
				behaviour.Model.Destroy();
			}
			else
			{
				// The victim moves to its killer and destroys itself; sounds follow only when the
				// killer is one of the player's own microbes.
				behaviour.MoveToTargetAndDestoroySelf(killerBehavior);
				
				Model killerModel = killerBehavior.Model;
				Model bahaviourModel = behaviour.Model;
				
				if (killerModel.IsMicrobe() && ((MicrobeBehaviour)killerBehavior).IsMine)
				{
					if (bahaviourModel.IsSpike())	SoundMng.OnPlayerExplode();
					if (bahaviourModel.IsFood())	SoundMng.OnPlayerEatFood();
					if (bahaviourModel.IsBonus())
					{
						// Bonuses with no ItemOwner play no sound; an owned bonus plays the food
						// sound for its owner and the bonus sound for anyone else.
						int? itemOwner = ((BonusBehavior)bahaviourModel.Behavior).ItemOwner;
						if (itemOwner != null)
						{
				     		if (Singleton<Hero>.Instance.IsItemOwner((BonusBehavior)bahaviourModel.Behavior))
							{
								SoundMng.OnPlayerEatFood();
							}else{
								SoundMng.OnPlayerEatBonus();
							}
						}
					}
						
					if (bahaviourModel.IsMicrobe())
					{
						// A microbe without an Owner plays the burp sound, and one with an Owner
						// plays the player-eaten sound.
						if (((MicrobeBehaviour)bahaviourModel.Behavior).Owner == null)
							SoundMng.OnPlayerEatBurp();
						else
						{
							SoundMng.OnPlayerEatPlayer();
						}
					}
				}
			}
		}
		else
		{
			// Without a killer, the model is destroyed directly if it exists.
			if(behaviour.Model!=null)
				 behaviour.Model.Destroy();
		}
	}

	#region FoodUtils

	public FoodBehaviour GetFood(uint id)
	{
		FoodBehaviour food;
		_foodBehaviours.TryGetValue(id, out food);
		return food;
	}

	public FoodBehaviour CreateFood(uint id)
	{
		GameObject item = ObjectPoolExtensions.Spawn(FoodPrefab);
		item.transform.parent = _foodContainer.transform;
		FoodBehaviour food = item.GetComponent<FoodBehaviour>();
		_foodBehaviours.Add(id, food);
		return food;
	}

	public void DestroyFood(Rect regionRect)
	{
		// Matching keys are gathered during enumeration and removed afterwards, since changing a
		// Dictionary while enumerating it throws.
		Dictionary<uint, FoodBehaviour>.Enumerator slowEnumeratorCauseGCIsAwesome = _foodBehaviours.GetEnumerator();
		while (slowEnumeratorCauseGCIsAwesome.MoveNext())
		{
			FoodBehaviour value = slowEnumeratorCauseGCIsAwesome.Current.Value;
			if (regionRect.Contains(value.Model.Position))
			{
				ProcessDestroyBehaviour(value);
				_uintKeysForRemove.Add(slowEnumeratorCauseGCIsAwesome.Current.Key);
			}
		}

		// The buffer is cleared afterwards so the next batch starts empty.
		for (int i = 0, count = _uintKeysForRemove.Count; i < count; i++)
			_foodBehaviours.Remove(_uintKeysForRemove[i]);
		_uintKeysForRemove.Clear();
	}

	public void DestroyAllFood()
	{
		// Each entry is destroyed first, and the dictionary is cleared after the loop rather than
		// during it.
		foreach (var pair in _foodBehaviours)
			ProcessDestroyBehaviour(pair.Value);
		_foodBehaviours.Clear();
	}

	public bool DestroyFood(uint id, int killerId = 0)
	{
		FoodBehaviour behaviour;
		if (_foodBehaviours.TryGetValue(id, out behaviour))
		{

			// The entry leaves the dictionary before destruction; an unknown id returns false and
			// does nothing.
			_foodBehaviours.Remove(id);
			ProcessDestroyBehaviour(behaviour, killerId);
			return true;
		}
		return false;
	}

	#endregion

	#region MicrobeUtils

	public MicrobeBehaviour GetMicrobe(int id)
	{
		MicrobeBehaviour behaviour;
		_microbeBehaviours.TryGetValue(id, out behaviour);
		return behaviour;
	}

	public MicrobeBehaviour CreateMicrobe(int id, bool isMine, int modelInteger, bool isExternalMass)
	{
		GameObject item = ObjectPoolExtensions.Spawn(MicrobePrefab);
		item.transform.parent = _microbContainer.transform;
		MicrobeBehaviour mb = item.GetComponent<MicrobeBehaviour>();

		// The visual goes through OnDestroy, Update and FixedUpdate before the skin from
		// modelInteger is applied.
		VisualCircle vc = (VisualCircle)mb.Model.Visual;
		
		vc.OnDestroy();
		vc.Update();
		vc.FixedUpdate();
		vc.SetupSkin(modelInteger);

		if (isMine)
		{
			PlayerMicrobes.Add(mb);
			
			// One auto-aim object is spawned with the first owned microbe and then kept.
			if (_autoAimBehaviour == null)
			{
				GameObject autoAim = ObjectPoolExtensions.Spawn(AutoAimPrefab, _autoAimContainer.transform);
				_autoAimBehaviour = autoAim.GetComponent<AutoAimBehaviour>();
			}

			ChangeBonusListener.Instance.OnCreatePlayerMicrobe(PlayerMicrobes);
			Singleton<ScoreController>.Instance.SetNeedRefreshCounter();
		}

		// After registration, stale contact pairs for this model are dropped, and the behaviour's
		// OnDestroy runs before IsMine, IsMass and identities are set.
		_microbeBehaviours.Add(id, mb);
		CollisionMng.RemoveObjectFromCollisionList(mb.Model);
	    mb.OnDestroy();
		mb.IsMine = isMine;
		mb.IsMass = isExternalMass;
        mb.Model.ResetIdentitys();
	    return mb;
	}

	public void DestroyMicrobe(MicrobePredicate destroyCondition)
	{
		// Microbes matching the predicate go through the full microbe destroy path, including
		// PlayerMicrobes and collision cleanup.
		foreach (var pair in _microbeBehaviours)
		{
			if (destroyCondition(pair.Value))
			{
				MicrobeBehaviour behaviour = pair.Value;
				ProcessDestroyMicrobe(behaviour);
				_intKeysForRemove.Add(pair.Key);
			}
		}
		foreach (int key in _intKeysForRemove)
			_microbeBehaviours.Remove(key);

		_intKeysForRemove.Clear();
	}

	public bool DestroyMicrobe(int id, int killerId = 0)
	{
		MicrobeBehaviour behaviour;
		if (_microbeBehaviours.TryGetValue(id, out behaviour))
		{
			_microbeBehaviours.Remove(id);
			ProcessDestroyMicrobe(behaviour, killerId);
			
			return true;
		}
		return false;
	}

	public void DestroyAllMicrobes()
	{
		// Each owned microbe is removed from PlayerMicrobes here, so the listener is notified once
		// per destroyed microbe.
		foreach (var pair in _microbeBehaviours)
			ProcessDestroyMicrobe(pair.Value);
		_microbeBehaviours.Clear();
	}

	#endregion

	#region SpikeUtils

	public SpikeBehaviour GetSpike(int id)
	{
		SpikeBehaviour spike;
		_spikeBehaviours.TryGetValue(id, out spike);
		return spike;
	}

	public SpikeBehaviour CreateSpike(int id)
	{
		GameObject item = ObjectPoolExtensions.Spawn(SpikePrefab);
		item.transform.parent = _spikeContainer.transform;
		SpikeBehaviour spike = item.GetComponent<SpikeBehaviour>();
		_spikeBehaviours.Add(id, spike);
		
		// A new spike drops any pairs still naming its model and runs OnDestroy on the behaviour.
		CollisionMng.RemoveObjectFromCollisionList(spike.Model);
        spike.OnDestroy();
		
		return spike;
	}

	public void DestroySpike(SpikePredicate destroyCondition)
	{
		foreach (var pair in _spikeBehaviours)
		{
			if (destroyCondition(pair.Value))
			{
				SpikeBehaviour behaviour = pair.Value;
				ProcessDestroyBehaviour(behaviour);
				_intKeysForRemove.Add(pair.Key);
			}
		}
		foreach (int key in _intKeysForRemove)
			_spikeBehaviours.Remove(key);
		_intKeysForRemove.Clear();
	}

	/// <summary>
	/// Unlike the other single-id destroys, this returns nothing; an unknown id is ignored.
	/// </summary>
	public void DestroySpike(int id, int killerId = 0)
	{
		SpikeBehaviour behaviour;
		if (_spikeBehaviours.TryGetValue(id, out behaviour))
		{
			_spikeBehaviours.Remove(id);
			ProcessDestroyBehaviour(behaviour, killerId);
		}
	}

	public void DestroySpike(Rect regionRect)
	{
		Dictionary<int, SpikeBehaviour>.Enumerator slowEnumeratorCauseGCIsAwesome = _spikeBehaviours.GetEnumerator();
		while (slowEnumeratorCauseGCIsAwesome.MoveNext())
		{
			SpikeBehaviour value = slowEnumeratorCauseGCIsAwesome.Current.Value;
			if (regionRect.Contains(value.Model.Position))
			{
				ProcessDestroyBehaviour(value);
				_intKeysForRemove.Add(slowEnumeratorCauseGCIsAwesome.Current.Key);
			}
		}

		for (int i = 0, count = _intKeysForRemove.Count; i < count; i++)
			_spikeBehaviours.Remove(_intKeysForRemove[i]);

		_intKeysForRemove.Clear();
	}

	public void DestroyAllSpikes()
	{
		foreach (var pair in _spikeBehaviours)
			ProcessDestroyBehaviour(pair.Value);
		_spikeBehaviours.Clear();
	}

	#endregion

	#region BonusUtils

	public BonusBehavior GetBonus(uint id)
	{
		BonusBehavior behavior;
		_bonusBehaviours.TryGetValue(id, out behavior);
		return behavior;
	}

	public BonusBehavior CreateBonus(uint id)
	{
		GameObject item = ObjectPoolExtensions.Spawn(BonusPrefab);
		item.transform.parent = _bonusContainer.transform;
		BonusBehavior behavior = item.GetComponent<BonusBehavior>();
	    VisualBonus vbonus = item.GetComponent<VisualBonus>();
        // A new bonus starts hidden with Type -1.
        vbonus.SetVisible(false);
	    behavior.Type = -1;
		_bonusBehaviours.Add(id, behavior);
		return behavior;
	}

	public void DestroyBonus(Rect regionRect)
	{
		Dictionary<uint, BonusBehavior>.Enumerator slowEnumeratorCauseGCIsAwesome = _bonusBehaviours.GetEnumerator();
		while (slowEnumeratorCauseGCIsAwesome.MoveNext())
		{
			BonusBehavior value = slowEnumeratorCauseGCIsAwesome.Current.Value;
			if (regionRect.Contains(value.Model.Position))
			{
				ProcessDestroyBehaviour(value);
				_uintKeysForRemove.Add(slowEnumeratorCauseGCIsAwesome.Current.Key);
			}
		}

		for (int i = 0, count = _uintKeysForRemove.Count; i < count; i++)
			_bonusBehaviours.Remove(_uintKeysForRemove[i]);
		_uintKeysForRemove.Clear();
	}

	public void DestroyAllBonus()
	{
		foreach (var pair in _bonusBehaviours)
			ProcessDestroyBehaviour(pair.Value);
		_bonusBehaviours.Clear();
	}

	public bool DestroyBonus(uint id, int killerId = 0)
	{
		BonusBehavior behaviour;
		if (_bonusBehaviours.TryGetValue(id, out behaviour))
		{
			_bonusBehaviours.Remove(id);
			ProcessDestroyBehaviour(behaviour, killerId);
			return true;
		}
		return false;
	}

	#endregion

	#region BulletUtils

	public BulletBehavior GetBullet(int id)
	{
		BulletBehavior bullet;
		_bulletBehaviours.TryGetValue(id, out bullet);
		return bullet;
	}

	public BulletBehavior CreateBullet(int id, int type)
	{
		GameObject item = ObjectPoolExtensions.Spawn(BulletPrefab);
		item.transform.parent = _bulletContainer.transform;
		BulletBehavior behaviour = item.GetComponent<BulletBehavior>();
		
		// The type is stored as the model's IntegerIdentity, and Moving is cleared before the
		// visual is reset and configured.
		behaviour.Model.IntegerIdentity = type;
		behaviour.Moving = null;
		((VisualBullet)behaviour.Model.Visual).OnDestroy();
		((VisualBullet)behaviour.Model.Visual).Configure();
		
		_bulletBehaviours.Add(id, behaviour);
		return behaviour;
	}

	public bool DestroyBullet(int id, int killerId = 0)
	{
		// Any killerId passed in is replaced by 0, so a bullet is always destroyed in place,
		// without moving to a killer or playing sounds.
		killerId = 0;
		BulletBehavior behaviour;
		if (_bulletBehaviours.TryGetValue(id, out behaviour))
		{
			_bulletBehaviours.Remove(id);
			ProcessDestroyBehaviour(behaviour, killerId);
			return true;
		}
		return false;
	}

	public void DestroyAllBullets()
	{
		// Bulk removal marks each bullet dead through ProcessDestroyBullet.
		foreach (var pair in _bulletBehaviours)
			ProcessDestroyBullet(pair.Value);
		_bulletBehaviours.Clear();
	}

	#endregion

	public void CreateQuestAim()
	{
		// The quest aim is created once and placed under the auto-aim container.
		if (_questAimBehaviour == null)
		{
			GameObject autoAim = ObjectPoolExtensions.Spawn(QuestAimPrefab, _autoAimContainer.transform);
			_questAimBehaviour = autoAim.GetComponent<QuestAimBehaviour>();
		}
	}

	public void RefreshHeroMicrobes(List<uint> heroMicrobesId)
	{
		// PlayerMicrobes is rebuilt from the given ids. Each uint is converted to int for the
		// lookup, ids with no microbe are skipped, and found microbes get IsMine set; the bonus
		// listener and score controller are not told.
		PlayerMicrobes.Clear();
		foreach (int id in heroMicrobesId)
		{
			MicrobeBehaviour mb = GetMicrobe(id);
			if (mb != null)
			{
				mb.IsMine = true;
				PlayerMicrobes.Add(mb);
			}
		}
	}
}
