/*
 * Declares an empty ElfVersion class in the Updata namespace.
 */
namespace Updata
{
    class ElfVersion
    {
        
    }
}
