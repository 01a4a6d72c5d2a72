using System;
using System.Collections.Generic;
using FreshMvvm;

namespace Rg.FreshMvvm
{
    public static class RgFreshMvvm
    {
        internal static RgFreshPageModelMapper PageModelMapper { get; } = new RgFreshPageModelMapper();

        /// <summary>
        /// Makes FreshPageModelResolver follow the pages registered with RegisterPageModel.
        /// </summary>
        public static void Init()
        {
            FreshPageModelResolver.PageModelMapper = PageModelMapper;
        }
    }

    /// <summary>
    /// The page registered for a page model, else FreshMvvm's naming rule.
    /// </summary>
    internal class RgFreshPageModelMapper : FreshPageModelMapper
    {
        private readonly Dictionary<Type, Type> _pageTypes = new Dictionary<Type, Type>();

        public void Map(Type pageModelType, Type pageType)
        {
            _pageTypes[pageModelType] = pageType;
        }

        public override Type GetPageType(Type pageModelType)
        {
            return _pageTypes.TryGetValue(pageModelType, out var pageType) ? pageType : base.GetPageType(pageModelType);
        }
    }
}
