/*
 * Defines one shared constant, a template name length limit of 320.
 */
namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public static class ConstResources
    {
        public const int TemplateNameMaxLength = 320;
    }
}
