/*
 * Bit-flag roles a process can run as; values combine with the | operator, so one process may hold
 * several roles at once.
 */
namespace ETModel
{
    [System.Flags]
    public enum AppType
    {
        None = 0,
        Manager = 1 << 0,
        Realm = 1 << 1,
        Gate = 1 << 2,
        Http = 1 << 3,
        DB = 1 << 4,
        Location = 1 << 5,
        Map = 1 << 6,
        BenchmarkWebsocketServer = 1 << 26,
        BenchmarkWebsocketClient = 1 << 27,
        Robot = 1 << 28,
        Benchmark = 1 << 29,
        ClientH = 1 << 30,
        /// <summary>
        /// Shifting 1 by 31 sets the sign bit of the underlying int, so ClientM is int.MinValue, a
        /// negative number.
        /// </summary>
        ClientM = 1 << 31,

        /// <summary>
        /// The union of eight server roles; it leaves out the benchmark websocket client, Robot,
        /// Benchmark, ClientH and ClientM.
        /// </summary>
        AllServer = Manager | Realm | Gate | Http | DB | Location | Map | BenchmarkWebsocketServer,
    }
}
