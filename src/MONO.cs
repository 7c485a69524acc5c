/// <summary>
/// Namespace that some scripts import (MONO).
/// </summary>
namespace MONO
{
}
