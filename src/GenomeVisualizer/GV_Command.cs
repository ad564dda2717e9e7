using UnityEngine;

namespace GenomeBrowser
{
    // A change to the VR user that GV_User runs in its LateUpdate (see the GV_User.Create*Command factories)
    public class GV_Command
    {
        public enum Type { Move, Rotate, Spawn, SpawnExisting }

        public delegate void SpawnCallback(GameObject go, GV_User user);

        public Type type;
        public Vector3? value_v3;
        public Quaternion? value_q;
        public GameObject value_go;
        public SpawnCallback callback;
    }
}
