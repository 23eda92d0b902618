/*
 * Checks the error-action lookup, the named-pipe notification path, the cooling-failure shutdown
 * countdown and the stop handler. Tests that read actions first point
 * ValbetiaSettingFileActionList at a fresh XML file from WriteActionList and reload it, so the
 * shared lookup state is replaced before any assert. Private statics of Service and
 * ErrorActionList are reached by reflection. The cooling test restores the setting and handlers it
 * changed in a finally block, so later tests start without them.
 */
extern alias dcom;
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using RalneVia;
using ValbetiaErrorActionLibrary;
using ValbetiaErrorStructLibrary;
using ValbetiaSettingFileLibrary;
using ValbetiaTranslationLibrary;
using Xunit;

namespace WSUtil.Tests
{
    /// <summary>
    /// Being in the Install collection keeps xUnit from running these tests in parallel with the
    /// other classes that change the same static settings and environment.
    /// </summary>
    [Collection("Install")]
    public class RalneViaTests
    {
        /// <summary>
        /// The file holds an exact Error/30 entry and an Error/"*" wildcard that sets only led, so
        /// a lookup can be seen taking the exact code first and the kind second.
        /// </summary>
        private static string WriteActionList()
        {
            string path = Path.Combine(Path.GetTempPath(), "RalneViaTests-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<ErrorActionList>" +
                "<action kind=\"StartUp\" code=\"0\" sendmail=\"true\"><sendmailScript forward=\"up\" backward=\"body\" /></action>" +
                "<action kind=\"Error\" code=\"30\" lcd=\"true\" led=\"ERROR\" buzzer=\"ON3OFF3\" />" +
                "<action kind=\"Error\" code=\"*\" led=\"ERROR\" />" +
                "</ErrorActionList>");
            return path;
        }

        [Fact]
        public void ActionIsChosenByKindAndCodeThenByKind()
        {
            // Reload must follow the new FilePath, or the lookups below would answer from an
            // earlier file.
            ValbetiaSettingFileActionList.FilePath = WriteActionList();
            ValbetiaSettingFileActionList.Reload();

            // The HDD-broken error carries code 30 (see "E30 HDD2" below), so it takes lcd and the
            // buzzer from the exact entry. The fan failure falls to the wildcard, which sets led
            // but leaves lcd false.
            ErrorAction broken = ValbetiaSettingFileActionList.GetErrorInfoAction(ValbetiaErrorStructDetail.CreateHddBrokenError(1));
            Assert.True(broken.lcd);
            Assert.Equal(BT_BUZZER_SOUND.ON3OFF3, broken.buzzer);
            ErrorAction fan = ValbetiaSettingFileActionList.GetErrorInfoAction(ValbetiaErrorStructDetail.CreateFanFailureError());
            Assert.False(fan.lcd);
            Assert.Equal(BT_LED_ITEM.ERROR, fan.led);
            // No entry of the file covers this info, and the returned action keeps led OFF.
            Assert.Equal(BT_LED_ITEM.OFF, ValbetiaSettingFileActionList.GetErrorInfoAction(ValbetiaErrorStructDetail.CreateTooHotInfo()).led);
            ErrorAction startUp = ValbetiaSettingFileActionList.GetErrorInfoAction(new ValbetiaErrorStructDetail(0, (byte)ErrorInfoKind.StartUp));
            Assert.True(startUp.sendmail);
            Assert.Equal("up*body", startUp.sendmailScript.forward + "*" + startUp.sendmailScript.backward);
        }

        [Fact]
        public void PipeRequestsAreParsedAndTheLastErrorAnswered()
        {
            ValbetiaSettingFileActionList.FilePath = WriteActionList();
            ValbetiaSettingFileActionList.Reload();
            string name = "RalneViaTests-" + Guid.NewGuid().ToString("N");
            // The worker runs Listen for four successive connections, one for each client call
            // below. If fewer arrive, it blocks and the Join limit fails the test.
            NamedPipeServerStream server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            Thread thread = new Thread(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    server.WaitForConnection();
                    new ValbetiaNamedPipeServer().Listen(server);
                }
            });
            thread.Start();

            ValbetiaNamedPipeClient client = new ValbetiaNamedPipeClient();
            ValbetiaErrorStructDetail broken = ValbetiaErrorStructDetail.CreateHddBrokenError(2);
            client.EINotification(new ValbetiaErrorStructDetailSerializable(broken), name);
            Assert.Equal("E30 HDD2", client.ACP_Requet(name));
            client.EINotification(new ValbetiaErrorStructDetailSerializable(broken.CreateRecovery()), name);
            Assert.Equal("", client.ACP_Requet(name));
            Assert.True(thread.Join(10000));
            server.Dispose();
        }

        [Fact]
        public void CoolingFailureArmsTheCountdownOnceAndRecoveryDisarmsIt()
        {
            ValbetiaSettingFileMicon.items.dashboard.enableShutdownOnTempError = true;
            TimeInterval delay = new TimeInterval(2);
            FieldInfo shutdownDelay = typeof(Service).GetField("shutdownDelay", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo ordered = typeof(Service).GetField("orderedToForceShutdown", BindingFlags.NonPublic | BindingFlags.Static);
            shutdownDelay.SetValue(null, delay);
            int raised = 0;
            EventHandler<CoolingFailureEventArgs> count = (o, e) => raised++;
            ErrorActionList.CoolingFailureOccured += Service.CoolingFanFailureOccured;
            ErrorActionList.CoolingFailureOccured += count;
            try
            {
                // The second, identical failure must not raise the event again, so the count stays
                // at 1.
                ErrorActionList.Notify(ValbetiaErrorStructDetail.CreateCoolingFailureError());
                ErrorActionList.Notify(ValbetiaErrorStructDetail.CreateCoolingFailureError());
                Assert.Equal(1, raised);
                Assert.True((bool)ordered.GetValue(null));
                delay.Tick();
                ErrorActionList.Notify(ValbetiaErrorStructDetail.CreateCoolingFailureError().CreateRecovery());
                Assert.Equal(2, raised);
                Assert.False((bool)ordered.GetValue(null));
                // One Tick came before the recovery. If it still counted, this Tick would make two
                // and Elapsed would be true, so the false result shows the recovery restarted the
                // two-tick interval.
                delay.Tick();
                Assert.False(delay.Elapsed());
                delay.Tick();
                Assert.True(delay.Elapsed());
            }
            finally
            {
                ValbetiaSettingFileMicon.items.dashboard.enableShutdownOnTempError = false;
                ErrorActionList.CoolingFailureOccured -= Service.CoolingFanFailureOccured;
                ErrorActionList.CoolingFailureOccured -= count;
            }
        }

        [Fact]
        public void StopBeforeTheWatchersExistStillRemovesTheCoolingHandler()
        {
            FieldInfo handlers = typeof(ErrorActionList).GetField("CoolingFailureOccured", BindingFlags.NonPublic | BindingFlags.Static);
            ErrorActionList.CoolingFailureOccured += Service.CoolingFanFailureOccured;
            // OnStop runs on a Service that never started, and the event's backing field must
            // still end up null.
            typeof(Service).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Service(), null);
            Assert.Null(handlers.GetValue(null));
        }

        [Fact]
        public void NotificationWithAMalformedDateThrowsFormatException()
        {
            // The dashed date string is not in the form NotificationError parses, and the call
            // must surface FormatException.
            Assert.Throws<FormatException>(() => new dcom::RalneVia().NotificationError(0, 30, 1, 1, false, "2024-01-31"));
        }
    }
}
