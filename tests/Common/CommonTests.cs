/*
 * Checks parts of the common library one at a time: the video thumbnail store, the routing
 * attribute and JSON decoding of two Web API message types, and the scoped method logger. The
 * tests that touch files call TestFolders.Use first, so the thumbnail store and the log are
 * written under the test folders. The other tests use only reflection and in-memory streams.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Xunit;

namespace Obrinix.Tests.Common
{
    public class CommonTests
    {
        [Fact]
        public void VideoThumbDB_StoresAThumbnailAndReadsItBack()
        {
            TestFolders.Use();
            var thumb = new byte[] { 1, 2, 3 };

            VideoThumbDB.Instance.Write("dev1", "rec1", thumb);

            Assert.Equal(thumb, VideoThumbDB.Instance.GetThumbnail("dev1", "rec1"));
            // The same recording id under another device id gives null, so a thumbnail is found
            // only by the device and recording pair.
            Assert.Null(VideoThumbDB.Instance.GetThumbnail("Local", "rec1"));
        }

        [Fact]
        public void WebApiRequest_GivesPathAndPort_AndResponseDecodesFromJson()
        {
            // Single fails the test if the request type has no RequestAttribute or has more than
            // one.
            var attribute = (RequestAttribute)typeof(BoxNameSetRequest).GetCustomAttributes(typeof(RequestAttribute), false).Single();
            Assert.Equal("/config/boxNameSet", attribute.Command);
            Assert.Equal(PortType.WebApi, attribute.Port);
            Assert.Equal(HttpMethod.POST, attribute.Method);

            var serializer = new DataContractJsonSerializer(typeof(BoxNameSetResponse));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"errorcode\":3}")))
            {
                // The JSON key is decoded into the errorcode member because the two names match.
                Assert.Equal(3, ((BoxNameSetResponse)serializer.ReadObject(stream)).errorcode);
            }
        }

        [Fact]
        public void BoxStatusListGetResponse_DecodesTheExternalDriveStatus()
        {
            var serializer = new DataContractJsonSerializer(typeof(BoxStatusListGetResponse));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"externalHDDStatus\":{\"generation\":4,\"status\":2}}")))
            {
                Assert.Equal(2, ((BoxStatusListGetResponse)serializer.ReadObject(stream)).externalHDDStatus.status);
            }
        }

        [Fact]
        public void MethodInOut_WritesItsScopeToTheLog()
        {
            TestFolders.Use();

            // Both logged lines carry the format string filled in with 42. The OUT line also
            // carries the text that was passed to Result before the scope was disposed.
            using (var mio = new MethodInOut("[Test] Scope({0})", 42))
            {
                mio.Result("done");
            }

            string log = File.ReadAllText(Path.Combine(ApplicationInformation.LogDirectory, LoggerManager.LogFileName));
            Assert.Contains("IN  [Test] Scope(42)", log);
            Assert.Contains("OUT [Test] Scope(42) result=done", log);
        }
    }
}
