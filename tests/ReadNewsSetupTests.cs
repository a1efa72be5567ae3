using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Obvibex.Tests
{
    public class ReadNewsSetupTests
    {
        const string ReadNewsPath = @"SOFTWARE\Obvibex\ReadNews";
        readonly ReadNewsSetup setup = new ReadNewsSetup();

        public ReadNewsSetupTests()
        {
            // Registry writes land in the folder this variable names, so the tests never touch the
            // machine's real registry.
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")),
                "Set MONO_REGISTRY_PATH to a folder of the tests' own, as the README's test command does.");
            // Each test starts with no ReadNews key; false keeps this from throwing when the tree
            // is absent.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Obvibex", false);
        }

        [Fact]
        public void SafetyHandshakeAnswersSafeForScriptingThroughIDispatchAlone()
        {
            Guid iid = new Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064");
            Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
            Type safety = typeof(ReadNewsSetup).GetInterfaces().Single(i => i.GUID == iid);
            // Invoke copies the by-ref outputs back into this array, which is why options[1] and
            // options[2] are read afterwards.
            object[] options = { dispatch, 0, 0 };

            Assert.Equal(0, safety.GetMethod("GetInterfaceSafetyOptions").Invoke(setup, options));
            Assert.Equal(3, options[1]);
            Assert.Equal(3, options[2]);
            Assert.Equal(0, safety.GetMethod("SetInterfaceSafetyOptions").Invoke(setup, new object[] { dispatch, 3, 3 }));

            const int E_NOINTERFACE = unchecked((int)0x80004002);
            // Any interface other than IDispatch, even the safety interface itself, is refused and
            // leaves the enabled mask at 0.
            options = new object[] { iid, 0, 0 };
            Assert.Equal(E_NOINTERFACE, safety.GetMethod("GetInterfaceSafetyOptions").Invoke(setup, options));
            Assert.Equal(0, options[2]);
            Assert.Equal(E_NOINTERFACE, safety.GetMethod("SetInterfaceSafetyOptions").Invoke(setup, new object[] { iid, 3, 3 }));
        }

        [Fact]
        public void GetValueSaysTheControlIsLoaded()
        {
            Assert.Equal("HelloWorld", setup.getValue());
        }

        [Fact]
        public void KeysAreEmptyWithoutReadNewsKeyAndRightWithoutValues()
        {
            setup.setKeyOne("Left");
            setup.setKeyTwo("Up");
            // The setters do not create a missing key, so reads stay empty.
            Assert.Equal("", setup.getKeyOne());
            Assert.Equal("", setup.getKeyTwo());

            // The key exists but holds no values, so both getters fall back to "Right".
            Registry.LocalMachine.CreateSubKey(ReadNewsPath).Close();
            Assert.Equal("Right", setup.getKeyOne());
            Assert.Equal("Right", setup.getKeyTwo());

            setup.setKeyOne("Left");
            setup.setKeyTwo("Up");
            Assert.Equal("Left", setup.getKeyOne());
            Assert.Equal("Up", setup.getKeyTwo());
        }

        [Fact]
        public void TimeoutDefaultsTo4000AndLogsEachRead()
        {
            Registry.LocalMachine.CreateSubKey(ReadNewsPath).Close();
            Assert.Equal("4000", setup.getTimeout());

            setup.setTimeout("3000");
            Assert.Equal("3000", setup.getTimeout());
            using (EventLog log = new EventLog("Application"))
            {
                var messages = log.Entries.Cast<EventLogEntry>()
                    .Where(e => e.Source == "ReadNewsSetup" && e.EntryType == EventLogEntryType.Information)
                    .Select(e => e.Message).ToList();
                // The log keeps entries from earlier runs, so only the last two matching messages
                // are compared.
                Assert.Equal(new[] { "Getting max time between keys", "Returning max time between keys 3000" },
                    messages.Skip(messages.Count - 2));
            }
        }

        [Fact]
        public void SitesComeBackInOrderAndAreReplacedWhole()
        {
            Assert.Equal("http://", setup.getSites());

            string thirteen = string.Join(",", Enumerable.Range(0, 13).Select(i => "http://s" + i + ".example"));
            setup.setSites(thirteen);
            Assert.Equal(thirteen, setup.getSites());
            // setSites created the key without writing key one, so the "Right" default shows.
            Assert.Equal("Right", setup.getKeyOne());

            // A shorter list must leave none of the thirteen earlier sites behind.
            setup.setSites("http://a.example,http://b.example");
            Assert.Equal("http://a.example,http://b.example", setup.getSites());
        }
    }
}
