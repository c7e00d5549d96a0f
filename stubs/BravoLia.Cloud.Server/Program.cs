// Stand-in for the app's cloud API and the providers' web APIs. Start it with
// dotnet run --project stubs/BravoLia.Cloud.Server -- --urls http://127.0.0.1:5080
namespace BravoLia.Cloud.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CloudServer.Build(args, new CloudStore(), null, false).Run();
        }
    }
}
