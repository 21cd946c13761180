// Stands in for CUDLR's Server (remote debug console): no console is served here; only its port is read.
using UnityEngine;

namespace CUDLR {
	public class Server : MonoBehaviour {
		public int Port = 55055;
	}
}
