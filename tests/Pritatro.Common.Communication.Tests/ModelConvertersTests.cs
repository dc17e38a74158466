/*
 * Checks how ModelConverters maps between product identifiers, model numbers and product families,
 * and checks that MultiPipeMessageWrapper forwards its calls to an inner IMessage.
 * UnifyProductIdentifierModelNumberValues changes a PBBDeviceInfo in place, so each case builds a
 * fresh object.
 */
using System;
using System.Text;
using Pritatro.Common.Communication.CommonUtil;
using Pritatro.Common.Communication.InterProcessCommunication;
using Pritatro.Common.CustomException;
using Xunit;

namespace Pritatro.Common.Communication.Tests
{
    public class ModelConvertersTests
    {
        [Fact]
        public void UnifyProductIdentifierModelNumberValues_MapsModelsToProducts()
        {
            // The product identifier and model number are joined after the call, so one string
            // shows both results. When the identifier is a model number, it becomes the model and
            // a product name replaces it. When the identifier is a product name, it is kept, and a
            // default model is filled in only if none was given.
            Func<string, string, string> unify = (id, model) =>
            {
                var info = new PBBDeviceInfo { ProductIdentifier = id, ModelNumber = model };
                ModelConverters.UnifyProductIdentifierModelNumberValues(info);
                return info.ProductIdentifier + "/" + info.ModelNumber;
            };

            Assert.Equal("Si500/HK2062A", unify("HK2062A", null));
            // The identifier wins over a given model: "other" is replaced by the base of the
            // identifier, "N7001".
            Assert.Equal("Si500/N7001", unify("N7001AB", "other"));
            Assert.Equal("Si700/N7002", unify("N7002", null));
            Assert.Equal("LEX L10/HK2056A", unify("LEX L10", null));
            Assert.Equal("LEX L10/T1", unify("LEX L10", "T1"));
        }

        [Fact]
        public void GetDefaultModelNumber_UnknownProduct_ThrowsModelNotSupported()
        {
            Assert.Equal("HK2061A", ModelConverters.GetDefaultModelNumber("Si300"));

            var error = Assert.Throws<CommonException>(() => ModelConverters.GetDefaultModelNumber("LEX X99"));
            Assert.Equal("Model not supported (LEX X99)", error.Message);
        }

        [Fact]
        public void GetProductFamily_RadiosChargerAndUnknown()
        {
            Assert.Equal(ProductFamily.RADIO, ModelConverters.GetProductFamily("LEX L11"));
            Assert.Equal(ProductFamily.CHARGER, ModelConverters.GetProductFamily("LRX L30"));
            // A model number has no product family and is expected to throw NotSupportedException
            // rather than CommonException.
            Assert.Throws<NotSupportedException>(() => ModelConverters.GetProductFamily("HK2062A"));
        }

        [Fact]
        public void GetFusionModelNumberBase_LetterAndFourDigitsAtTheStart()
        {
            Assert.Equal("N7001", ModelConverters.GetFusionModelNumberBase("N7001AB"));
            // The base must start the string, so a letter and four digits with another character
            // in front give null.
            Assert.Null(ModelConverters.GetFusionModelNumberBase("XN7001"));
        }
    }

    public class MultiPipeMessageWrapperTests
    {
        /// <summary>
        /// Writes one byte and reports a length of 1, so the wrapper's return value and buffer show
        /// that the call reached it.
        /// </summary>
        private class CommandMessage : IMessage
        {
            public int BuildCommandMessage(byte[] sendBuffer)
            {
                sendBuffer[0] = 42;
                return 1;
            }

            public void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
            {
            }
        }

        [Fact]
        public void Wrapper_RoutesBuildAndDecodeToTheInnerMessage()
        {
            var buffer = new byte[4];
            Assert.Equal(1, new MultiPipeMessageWrapper(3, new CommandMessage()).BuildCommandMessage(buffer));
            Assert.Equal(42, buffer[0]);

            var apps = new HttpListApp();
            // Passing offset 2 skips the two leading '#' characters, so the wrapper must forward
            // the offset and length for HttpListApp to parse the JSON.
            var reply = Encoding.UTF8.GetBytes("##{\"appInventory\":[{\"appName\":\"navigator\"}]}");
            new MultiPipeMessageWrapper(3, apps).DecodeReplyMessage(reply, 2, reply.Length - 2);
            Assert.Equal("navigator", apps.ResponseData.appInventory[0].appName);
        }
    }
}
