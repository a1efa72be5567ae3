using System;
using System.Linq;
using Obvibex;

// Does the host's part that Internet Explorer plays for a page: creates the control,
// asks through IObjectSafety for its safety options for scripting (IDispatch), then scripts it.
// Arguments: Name=value for KeyOne, KeyTwo, Timeout or Sites; each calls the matching setter.
class Program
{
    static int Main(string[] args)
    {
        ReadNewsSetup setup = new ReadNewsSetup();

        Guid iid = new Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064");
        Type safety = typeof(ReadNewsSetup).GetInterfaces().First(i => i.GUID == iid);
        object[] options = { new Guid("00020400-0000-0000-C000-000000000046"), 0, 0 };
        safety.GetMethod("GetInterfaceSafetyOptions").Invoke(setup, options);
        Console.WriteLine("Supported safety options: " + options[1]);
        Console.WriteLine("Enabled safety options: " + options[2]);

        foreach (string arg in args)
        {
            string[] pair = arg.Split(new[] { '=' }, 2);
            var setter = typeof(ReadNewsSetup).GetMethod("set" + pair[0]);
            if (pair.Length != 2 || setter == null)
            {
                Console.Error.WriteLine("Unknown argument " + arg + "; use KeyOne=, KeyTwo=, Timeout= or Sites=");
                return 1;
            }
            setter.Invoke(setup, new object[] { pair[1] });
        }

        Console.WriteLine("getValue: " + setup.getValue());
        Console.WriteLine("getKeyOne: " + setup.getKeyOne());
        Console.WriteLine("getKeyTwo: " + setup.getKeyTwo());
        Console.WriteLine("getTimeout: " + setup.getTimeout());
        Console.WriteLine("getSites: " + setup.getSites());
        return 0;
    }
}
