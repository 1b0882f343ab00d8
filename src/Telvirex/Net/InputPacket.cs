namespace Telvirex.Net
{
    /// <summary>
    /// One decoded body read from the TCP stream.
    /// </summary>
    public sealed class InputPacket
    {
        public readonly byte[] body;

        public InputPacket(byte[] body)
        {
            this.body = body;
        }
    }
}
