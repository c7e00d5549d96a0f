/*
 * Looks up localized text through MvvmCross. When the result begins with the namespace name, it
 * treats the text as unresolved and looks the key up again under the type name with "_fallback"
 * appended.
 */
using System;

namespace BravoLia.Runner.Commons.Models.Utilities
{
    public class FallbackLanguageBinder : MvvmCross.Localization.MvxLanguageBinder
    {
        readonly string _namespaceName;
        readonly string _typeName;

        public FallbackLanguageBinder(string namespaceName = null, string typeName = null) : base(namespaceName, typeName)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public override string GetText(string entryKey)
        {
            var text = base.GetText(entryKey);
            if (text.StartsWith(_namespaceName))
            {
                return base.GetText(_namespaceName, $"{_typeName}_fallback", entryKey);
            }
            return text;
        }
    }
}
