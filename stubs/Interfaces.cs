// Stand-in for the maker's Ipc2 framework, which no registry serves: the proxy and stub contracts
// that src/ implements, with only the members that src/ and this stand-in call.
namespace Ixvera.Proglibs.Ipc2
{
    /// <summary>
    /// The client's side of an object that lives in the server, known there by its stub id.
    /// </summary>
    public interface IProxy
    {
        int StubId { get; }

        void ReleaseReferences();

        void IncreaseReferenceCount();
    }

    /// <summary>
    /// The server's side of an exported object: it decodes each call and runs it on the object.
    /// </summary>
    public interface IStub
    {
        int Id { get; }

        object Key { get; }

        ByteStream Receive(ByteStream data, ConnectionHandler ch);

        void IncreaseReferenceCount();

        int DecreaseReferenceCount(int amount);
    }
}
