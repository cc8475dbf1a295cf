using UnityEngine;

// At each end of a placed pipe.
public class ConnectionPointBody : MonoBehaviour {
}
