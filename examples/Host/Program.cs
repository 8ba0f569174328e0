// The host's part of the SDK: finds, describes and creates each driver and tries its transformations.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;

public static class Host
{
    private static readonly string[] DriverAssemblies = { "ProxyDriver", "Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries.Windows" };

    public static Type FindDriver(string assemblyName)
    {
        // Throws unless the assembly loads and holds exactly one type with SensorDriverAttribute,
        // so a second attributed type breaks discovery.
        return Assembly.Load(assemblyName).GetTypes().Single(type => type.GetCustomAttribute<SensorDriverAttribute>() != null);
    }

    public static IDriverInformation CreateInformation(Type driver)
    {
        // Passing true lets a non-public parameterless constructor of the information type be
        // used.
        return (IDriverInformation)Activator.CreateInstance(driver.GetCustomAttribute<SensorDriverAttribute>().DriverInformationType, true);
    }

    public static ProxyGnssDriver CreateDriver(Type driver, IApplicationLicense license)
    {
        // Only a non-public instance constructor taking the licence is matched, because Public is
        // not in the binding flags. A type that is not a ProxyGnssDriver fails at the cast.
        return (ProxyGnssDriver)Activator.CreateInstance(driver, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { license }, null);
    }

    public static int Main(string[] args)
    {
        if (args.Length != 7)
        {
            Console.Error.WriteLine("usage: Host <geodata folder> <source frame id> <target frame id> <latitude> <longitude> <height> <source epoch>");
            return 2;
        }
        // Set before any parsing or printing, so int.Parse and the interpolated doubles below use
        // the invariant culture too.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        int source = int.Parse(args[1]), target = int.Parse(args[2]);
        // Holds exactly four numbers, from args 3 to 6.
        double[] values = args.Skip(3).Select(arg => double.Parse(arg, CultureInfo.InvariantCulture)).ToArray();
        double latitude = values[0], longitude = values[1], height = values[2], epoch = values[3];
        foreach (string assemblyName in DriverAssemblies)
        {
            Type type = FindDriver(assemblyName);
            IDriverInformation info = CreateInformation(type);
            Console.WriteLine($"{assemblyName}: UniqueId {info.UniqueId}, DisplayName {info.DisplayName}, Version {info.Version}, Copyright {info.Copyright}, LicenseName {info.LicenseName}");
            // Each driver gets its own licence object over the same geodata folder.
            ProxyGnssDriver driver = CreateDriver(type, new FolderSyncLicense(args[0]));
            Console.WriteLine($"  proxies {driver.DriverName}");
            ITransformationFactory factory = driver.TransformationFactory;
            if (factory == null)
            {
                Console.WriteLine("  offers no transformations");
                continue;
            }
            TransformationParameters parameters = factory.Initialize(latitude, longitude, source, ReferenceFrameEpoch.User, epoch, target, ReferenceFrameEpoch.Reference, 0, TectonicPlate.None);
            if (parameters == null)
            {
                Console.WriteLine("  no transformation parameters: unknown frame or no geodata");
                continue;
            }
            Console.WriteLine($"  source {Show(parameters.Source)}\n  target {Show(parameters.Target)}\n  source global {Show(parameters.SourceGlobal)}\n  plate {(int)parameters.TectonicPlate}");
            // Reached only after Initialize returned parameters. The tests expect Transform to
            // fail before Initialize.
            TransformationResult result = factory.Transform(source, epoch, latitude, longitude, height, 0);
            // Prints every public field by reflection, so a new field in TransformationResult
            // shows up without changing this loop. Properties are not listed.
            foreach (FieldInfo field in typeof(TransformationResult).GetFields())
            {
                Console.WriteLine($"  {field.Name} = {field.GetValue(result)}");
            }
        }
        return 0;
    }

    private static string Show(ReferenceSystemParams system)
    {
        return system == null ? "none" : $"{system.ReferenceFrameId} {system.ReferenceFrameName}, epoch {system.ReferenceEpoch}, EPSG {system.ReferenceGlobalEpsgId}, ISO {system.ReferenceISOId}";
    }
}
