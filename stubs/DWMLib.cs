// Stand-in for DWMLib, a window-glass library that no registry serves; AddTask calls none of its members.
namespace DWMLib
{
}
