/*
 * Passenger and bus-route helpers for the resort. They total current guests and guest capacity for
 * each partition, and grow a set of reachable relay points through bus routes that share a point
 * with it. They also rank buses by transfer count from a start stop and turn a passenger rate into
 * a congestion level. The route search starts from the ferry port bus stop and repeats until a
 * pass adds no bus.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class PassengersUtil
{
    /// <summary>
    /// Levels run from lightest to over capacity; GetCongestion picks one by rate thresholds.
    /// </summary>
    public enum Congestion
    {
        Lv1,
        Lv2,
        Lv3,
        LvMax,

        OverLv1,
        OverLv2,
    }

    /// <summary>
    /// A passenger count and a capacity; Add sums another info into this one, field by field.
    /// </summary>
    public class PassengersInfo
    {
        public int passengers;
        public int maxPassengers;

        public PassengersInfo()
        {
            passengers = 0;
            maxPassengers = 0;
        }

        public PassengersInfo( PassengersInfo info )
        {
            this.passengers = info.passengers;
            this.maxPassengers = info.maxPassengers;
        }

        public void Add( PassengersInfo add )
        {
            this.passengers += add.passengers;
            this.maxPassengers += add.maxPassengers;
        }

    }

    public class Result
    {
        public int passengers = 0;
        public Dictionary<int, int> busPassengersMap = new Dictionary<int, int>();
    }

    public class PartitionStats
	{
		public int id;
		public int posCount;
		public int access;
		public int guest;
		public int maxGuest;
		public int maxAccess;
		public int totalAccess;
		public List<int> buildingPoses = new List<int>();

		public PartitionStats(int id)
		{
			this.id = id;
		}
	}

    /// <summary>
    /// Clears the given map and refills it with one entry per partition id. Each entry holds
    /// current guests plus the sum of maxGuest over open buildings whose parameters parse. The
    /// returned Result keeps its default values.
    /// </summary>
    public Result GetPartitionInfluenceInfo(
        ref Dictionary<int, PassengersInfo> partitionInfluenceInfoMap,
        HashSet<int> availableRelayPointHashSet,
        List<int> currentRoute = null,
        int currentUserBusId = -2)
    {
        Result result = new Result();
        partitionInfluenceInfoMap.Clear();
        foreach (Partition partition in Singleton<CasinoApp>.I.partitions) {
            PassengersInfo info = new PassengersInfo();
            foreach (int pos in partition.poses) {
                UserBuilding userBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
                // A position with no building, or with a building that is not Open, adds nothing
                // to either total.
                if (userBuilding == null) {
                    continue;
                }
                if (userBuilding.state != UserBuilding.State.Open) {
                    continue;
                }
                info.passengers += Singleton<CasinoApp>.I.resortStats.GetPosGuest( pos );

                Building.CollectParams param = Building.CollectParams.Parse( userBuilding.parameters );
                if (param!=null) {
                    info.maxPassengers += param.maxGuest;
                }
            }
            // Dictionary.Add throws if two partitions share an id.
            partitionInfluenceInfoMap.Add( partition.id, info);
        }

        return result;
    }

    public void GetAvailableRoutes(ref HashSet<int> availableRelayPointHashSet)
    {
        // The ferry port stop is seeded as reachable before any bus is checked.
        availableRelayPointHashSet.Add(Singleton<ResortRelayPointManager>.I.GetBusstopId(ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID));
        var userBusRouteMap = new Dictionary<int, ReadOnlyCollection<int>>();
        foreach (var userBus in Singleton<ServerDataManager>.I.userBuses)
        {
            // Routes are copied into a new map keyed by bus id. The overload below removes entries
            // from this copy, not from userBuses.
            userBusRouteMap.Add(userBus.id, userBus.routesInt);
        }
        GetAvailableRoutes(ref availableRelayPointHashSet, userBusRouteMap);
    }

    public void GetAvailableRoutes(ref HashSet<int> availableRelayPointHashSet, Dictionary<int, ReadOnlyCollection<int>> userBusRouteMap)
    {
        List<int> appendRouteValue = new List<int>(); // 今回取り出したルート情報
        List<int> appandedBusKeys = new List<int>(); // 今回取り出したバスのキー
        // A bus qualifies when any stop on its route is already reachable. Its whole route is then
        // queued and the bus is marked, and break ends the scan of that route.
        foreach (var userBusRouteKV in userBusRouteMap) {
            foreach(int route in userBusRouteKV.Value){
                if (availableRelayPointHashSet.Contains(route)) {
                    appendRouteValue.AddRange(userBusRouteKV.Value);
                    appandedBusKeys.Add(userBusRouteKV.Key);
                    break; // 次へ
                }
            }
        }
        // 取り出したものをまとめて追加
        foreach (var r in appendRouteValue) {
            // Points join the set only after the scan. A bus reachable only through this pass's
            // new points therefore waits for the recursive call.
            availableRelayPointHashSet.Add(r);
        }
        // 取り出したものを削除
        foreach (var key in appandedBusKeys) {
            // Used buses are removed from the caller's map, so no bus is added twice and the
            // recursion stops once a pass adds nothing.
            userBusRouteMap.Remove(key);
        }

        appandedBusKeys.Clear();
        // Example: the ferry port is on bus A's route, and bus B shares a stop only with A. Pass
        // one adds A, pass two adds B, and pass three adds nothing and stops.
        if (appendRouteValue.Count > 0) {
            // 乗換可能バスを追加していったので、そのバスの乗客を追加する
            GetAvailableRoutes(ref availableRelayPointHashSet, userBusRouteMap);
        }
    }

    // スタート地点から利用可能なバスと乗換回数を取得する
    private Dictionary<int, int> GetAvailableUserBusMap(int startBusStopId, List<UserBus> userBuses, out int maxChangeCount)
    {
        // Works outward in rounds: busCount is the transfer level given to each bus registered in
        // the current round, starting at 1.
        Dictionary<int, int> availableUserBusMap = new Dictionary<int, int>(); // {key:バスid, value:乗り換え回数}
        int busCount = 1;
        maxChangeCount = 0;

        // スタート地点から直通で行けるバスを列挙する
        HashSet<int> branchBusStopIds = new HashSet<int>(); // バス停の分岐点
        branchBusStopIds.Add(startBusStopId); // スタート地点を起点にする
        HashSet<int> visitedBusStopIds = new HashSet<int>(); // 登録済みのバス情報を除外する

        while (branchBusStopIds.Count > 0)
        {
            HashSet<int> currentBranchBusStopIds = new HashSet<int>(); // 今回の探索範囲（重複を避けるためHashSet）
            foreach (UserBus userBus in userBuses)
            {
                if (availableUserBusMap.ContainsKey(userBus.id)) continue; // 登録済みの時は何もしない（一度通ったバスを記録するので１度しか計算しない）

                bool isInsideBranch = true; // すべてのバス停が分岐点に含まれるなら調査対象外
                foreach (int busStopId in userBus.busStopIds)
                {
                    if (branchBusStopIds.Contains(busStopId)) continue; // 分岐点に含まれていれば何もしない
                    isInsideBranch = false;
                    break;
                }
                if (isInsideBranch) continue; // 調査範囲外

                // 通ったバス停を登録
                foreach (int busStopId in userBus.busStopIds)
                {
                    // Only stops never seen before enter the next frontier, so each stop leads to
                    // further buses just once.
                    if (visitedBusStopIds.Contains(busStopId)) continue; // 登録済みなら何もしない
                    visitedBusStopIds.Add(busStopId); // バス停を記録する
                    currentBranchBusStopIds.Add(busStopId); // 調査済みのリストに登録する
                }

                // 今回アクセス可能だったバスを登録
                availableUserBusMap.Add(userBus.id, busCount);
                if (busCount > maxChangeCount)
                {
                    maxChangeCount = busCount;
                }
            }
            if (currentBranchBusStopIds.Count > 0)
            {//更新があったら次の分岐として調べる
                // Each round's new stops replace the frontier and raise the level. maxChangeCount
                // keeps the highest level handed out.
                branchBusStopIds = currentBranchBusStopIds;
                ++busCount;
            }
            else
            {//更新がなくなったら終了
                break;
            }
        }

        return availableUserBusMap;
    }

    /// <summary>
    /// Each threshold is an inclusive upper bound: 0.3 gives Lv1, 0.31 Lv2, 0.8 Lv3, 1.05 LvMax,
    /// 1.2 OverLv1 and 1.3 OverLv2. Negative rates fall into Lv1.
    /// </summary>
    public static Congestion GetCongestion(float pasengersRate)
    {
        Congestion congestion;

        // 混雑度設定
        if (pasengersRate <= 0.3f)
        {
            congestion = Congestion.Lv1;
        }
        else if (pasengersRate <= 0.6f)
        {
            congestion = Congestion.Lv2;
        }
        else if (pasengersRate <= 0.8f)
        {
            congestion = Congestion.Lv3;
        }
        else if (pasengersRate <= 1.05f)
        {
            congestion = Congestion.LvMax;
        }
        else if (pasengersRate <= 1.25f)
        {
            congestion = Congestion.OverLv1;
        }
        else
        {
            congestion = Congestion.OverLv2;
        }
        return congestion;
    }
}
