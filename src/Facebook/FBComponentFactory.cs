using UnityEngine;

namespace Facebook
{
    /// <summary>
    /// Facebook Component Factory
    /// </summary>
    public class FBComponentFactory
    {
        /// <summary>
        /// One shared object holds every SDK component; it is created again if it has been
        /// destroyed.
        /// </summary>
        private static GameObject facebookGameObject;

        public const string gameObjectName = "UnityFacebookSDKPlugin";

        /// <summary>
        /// Get the FB game object instance
        /// </summary>
        private static GameObject FacebookGameObject
        {
            get
            {
                if (facebookGameObject == null)
                {
                    facebookGameObject = new GameObject(gameObjectName);
                }

                return facebookGameObject;
            }
        }

        /// <summary>
        /// Get a FB component, the component will be added to the Unity game object if it does not exist yet
        /// </summary>
        public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour
        {
            GameObject facebookGameObject = FacebookGameObject;

            T component = facebookGameObject.GetComponent<T>();

            // With any other IfNotExist value, a missing component returns null.
            if (component == null && ifNotExist == IfNotExist.AddNew)
            {
                component = facebookGameObject.AddComponent<T>();
            }

            return component;
        }

        /// <summary>
        /// Add a FB component to the Unit game object
        /// </summary>
        public static T AddComponent<T>() where T : MonoBehaviour
        {
            // Adds another instance even if one of type T already exists.
            return FacebookGameObject.AddComponent<T>();
        }
    }
}
