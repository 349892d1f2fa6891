/*
 * Singleton that calls registered actions once per Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Core
{
    public class TaskUpdateManager : Singleton<TaskUpdateManager>
    {
        private List<Action> _handlers = new List<Action>();

        public void AddOnUpdate(Action handler)
        {
            // The same action can be added more than once, and RemoveOnUpdate drops only its first
            // match.
            _handlers.Add(handler);
        }

        public void RemoveOnUpdate(Action handler)
        {
            _handlers.Remove(handler);
        }

        private void Update()
        {
            for (int i = 0; i < _handlers.Count; i++)
            {
                // A null entry is removed and the loop stops, so later handlers are skipped until
                // the next frame.
                if (_handlers[i] == null)
                {
                    _handlers.RemoveAt(i);
                    break;
                }

                _handlers[i].Invoke();
            }
        }
    }
}
