/// <summary>
/// Namespace that some scripts import (EW).
/// </summary>
namespace EW
{
}
