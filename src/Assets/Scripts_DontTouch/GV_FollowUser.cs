/*
 * Copies the assigned user object's world position onto this object every frame, leaving rotation
 * and scale unchanged.
 */
using UnityEngine;

namespace GenomeBrowser
{
    public class GV_FollowUser : MonoBehaviour
    {
        private Transform userTransform;
        public GameObject user;

        void Start()
        {
            userTransform = user.transform;
        }

        void Update()
        {
            this.transform.position = userTransform.position;
        }
    }
}
