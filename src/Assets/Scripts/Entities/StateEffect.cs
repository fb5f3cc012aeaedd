/*
 * Timed status effect on its own child object of the affected entity, created through
 * CreateEffect. Update counts the duration down, notifies the entity once per whole second
 * elapsed, and asks the entity to remove the effect when time runs out or the entity dies.
 */
using UnityEngine;

public class StateEffect : MonoBehaviour {

	private StateData state;
	private float remainingTime;
	private float totalTime;
	private Entity entityRelated;

	
	public StateData State {
		get {
			return state;
		}
	}

	public static StateEffect CreateEffect(StateData stateData, Entity entity) {
		StateEffect stateEffect = new GameObject (stateData.name).AddComponent<StateEffect>();
		stateEffect.Initialize (stateData, entity);
		stateEffect.transform.SetParent (entity.transform);
		return stateEffect;
	}

	private void Initialize (StateData stateData, Entity entity) {
		state = stateData;
		remainingTime = stateData.Duration;
		totalTime = stateData.Duration;
		entityRelated = entity;
	}

	void Update () {
		int prevElapsedTime = (int) (totalTime - remainingTime);
		remainingTime -= Time.deltaTime;

		// A tick fires when the truncated elapsed seconds change: a 3-second effect ticks at 1, 2
		// and 3, the last in the same frame that ends it.
		if (prevElapsedTime != (int) (totalTime - remainingTime) && (int) (totalTime - remainingTime) >= 0) {
			entityRelated.OnStatusEffectApplied (this);
		}
		
		if (remainingTime <= 0f || entityRelated.isDead()) {
			entityRelated.RemoveStatusEffect (this);
			return;
		}
	}

    public void EndEffect () {
        remainingTime = 0f;
        Destroy(gameObject);
    }

	public void ResetEffect () {
		remainingTime = state.Duration;
	}

}
