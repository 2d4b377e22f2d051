/*
 * Pipe status codes: NP_OK is 0, and the errors follow as 1 to 4.
 */
namespace NamedPipe
{
    public enum NPCode
    {
        NP_OK = 0,
        NP_ERR_GENERIC,
        NP_ERR_NOCONNECTION,
        NP_ERR_INVALIDCALL,
        NP_ERR_INVALIDARGS,
    }
}
