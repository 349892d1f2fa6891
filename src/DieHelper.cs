/*
 * Animates absorbed models flying into their absorber and then destroys them. Add queues a DieData
 * entry. Each frame, Update advances every entry: during the first waitTime seconds it only counts
 * time. After that it moves the model toward the target's current model position and destroys the
 * model once it is within 0.5 units, after which the entry is dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class DieHelper : Singleton<DieHelper>
{
    /// <summary>
    /// Added to an entry's speed once per frame rather than per second, so the speed-up depends on
    /// frame rate.
    /// </summary>
    const float acceleration = 40f;

    List<DieData> _dieCollection = new List<DieData>();

    public void Add(Model model_, TransformableBehaviour target_, float waitTime_, float timeToMove_, float speedFactor_,
        float initialSpeed_)
    {
        // The timer starts at 0; maxTime is stored as the sum of the wait and move times.
        _dieCollection.Add(new DieData
        {
            target = target_,
            model = model_,
            waitTime = waitTime_,
            timeToMove = timeToMove_,
            speedFactor = speedFactor_,
            initialSpeed = initialSpeed_,
            maxTime = timeToMove_ + waitTime_,
            timer = 0
        });
    }

    void Update()
    {
        if (_dieCollection.Count == 0)
            return;

        // Removing at i moves the next item into slot i, so i steps back to visit it this frame.
        for (var i = 0; i<_dieCollection.Count;i++)
        {
            if (DestroingUpdate(_dieCollection[i]))
            {
                _dieCollection.RemoveAt(i);
                i--;
            }
        }
    }

    protected bool DestroingUpdate(DieData data)
    {
        // Example: with waitTime 0.2 at 60 frames per second, about 12 frames pass before movement
        // starts.
        if (data.timer < data.waitTime)
        {
            //ждем исчезновения перед стартом движения
            data.timer += Time.deltaTime;
            return false;
        }

        // MoveTowards never overshoots, and the target is read every frame, so the model follows a
        // target that keeps moving.
        data.model.Position = Vector3.MoveTowards(data.model.Position, data.target.Model.Position, Time.deltaTime*data.initialSpeed);
        data.initialSpeed += acceleration;

        // The 0.5-unit threshold ends the animation; until then the entry stays queued and keeps
        // speeding up.
        if(Vector3.Distance(data.model.Position, data.target.Model.Position) > 0.5)
        {
            return false;
        }
        data.model.Destroy();
        return true;
    }

    /// <summary>
    /// A class rather than a struct, so the timer and speed changes made in DestroingUpdate persist
    /// between frames.
    /// </summary>
    public class DieData
    {
        public TransformableBehaviour target;
        public float waitTime;
        public float timeToMove;
        public float speedFactor;
        public float initialSpeed;
        public float maxTime;
        public float timer;

        public Model model;
    }
    
}
