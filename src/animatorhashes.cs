/// <summary>
/// Namespace that some scripts import (animatorhashes).
/// </summary>
namespace animatorhashes
{
}
