using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.QueueManager;
using Xunit;

namespace Messaging.Tests
{
    public class ClientMessageTests
    {
        [Fact]
        public void SentMessagesAreReceivedByLabelAndByIdentifierAndThenAreGone()
        {
            string queue = MsmqWrapper.GetPrivatePath("TEST_SEND_RECEIVE");

            ClientMessage.Send(MsgType.Ascii, "TEST_SEND_RECEIVE", "the label", "first text");
            Guid identifier = new Guid(ClientMessage.Send(MsgType.Binary, "TEST_SEND_RECEIVE", null, new List<int> { 1, 2, 3 }));

            Assert.Equal("first text", TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, queue, "the label")));
            Assert.Equal(new List<int> { 1, 2, 3 }, TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Binary, queue, identifier)));

            long lookupId;
            Assert.Null(ClientMessage.Peek(out lookupId, MsgType.Binary, queue));
            Assert.Equal(Definitions.NullMSMQLookupId, lookupId);
        }
    }
}
