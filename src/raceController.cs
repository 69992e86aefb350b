using UnityEngine;

/// <summary>
/// Holds the race settings and results, lets the karts go after the countdown, and ranks them
/// every frame by lap, then checkpoint, then distance to their next checkpoint.
/// </summary>
public class raceController : MonoBehaviour {
	public int numLaps = 3;
	public float countdown = 3.0F;
	public int playerPos;
	public float[] endTimes = new float[4];
	public string[] endNames = new string[4];
	public int tDone;
	// Indexed by place, 1 to 4: the paintJob of the kart in that place.
	public int[] places = new int[5];
	private MCar[] cars;
	private bool started;

	void Start () {
		cars = System.Array.ConvertAll(FindObjectsOfType(typeof(MCar)), o => (MCar)o);
	}

	void Update () {
		if(!started && Time.timeSinceLevelLoad >= countdown){
			started = true;
			// Race and lap times count from the start, not from the countdown.
			foreach(MCar car in cars){
				car.canGo = true;
				car.startTime = Time.time;
				car.lapTime = Time.time;
			}
		}
		foreach(MCar car in cars){
			car.pCalc = car.lap * 100 + car.curCheckpoint;
		}
		System.Array.Sort(cars, (a, b) => a.pCalc != b.pCalc ? b.pCalc - a.pCalc : ToNext(a).CompareTo(ToNext(b)));
		for(int i = 0; i < cars.Length; i++){
			cars[i].place = i + 1;
			places[i + 1] = cars[i].paintJob;
		}
	}

	private float ToNext(MCar car){
		return Vector3.Distance(car.transform.position, car.checkpointContainer.GetChild(car.curCheckpoint).position);
	}
}
