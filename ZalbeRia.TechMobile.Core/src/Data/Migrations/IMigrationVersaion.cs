/*
 * Declares the two steps of a migration version: update and downgrade.
 */
namespace ZalbeRia.TechMobile.Core.Data.Migrations
{
    public interface IMigrationVersaion
    {
        void Update();

        void DownGrage();
    }
}
