/*
 * Sets up dependency injection for the web pages. Application_Start registers ten service
 * interfaces against their implementations in one static Unity container. Before each request
 * handler runs, a page handler gets its properties filled from that container, so the container
 * must be built before the first page request.
 */
using System;
using System.Web;
using System.Web.UI;
using Unity;

namespace OtherApply.Web
{
    public class Global : HttpApplication
    {
        private static IUnityContainer container;

        protected void Application_Start(object sender, EventArgs e)
        {
            // RegisterType without a lifetime manager makes Unity create a new instance each time
            // it resolves the interface.
            container = new UnityContainer()
                .RegisterType<tsbApplyT.Interface.Service.ItsbApplyService, tsbApplyT.Service.tsbApplyService>()
                .RegisterType<tsbApplyDtlT.Interface.Service.ItsbApplyDtlService, tsbApplyDtlT.Service.tsbApplyDtlService>()
                .RegisterType<tsbDecideT.Interface.Service.ItsbDecideService, tsbDecideT.Service.tsbDecideService>()
                .RegisterType<tsbDecideDtlT.Interface.Service.ItsbDecideDtlService, tsbDecideDtlT.Service.tsbDecideDtlService>()
                .RegisterType<codPlanCodeT.Interface.Service.IcodPlanCodeService, codPlanCodeT.Service.codPlanCodeService>()
                .RegisterType<codDepartNameT.Interface.Service.IcodDepartNameService, codDepartNameT.Service.codDepartNameService>()
                .RegisterType<codOutlayCodeT.Interface.Service.IcodOutlayCodeService, codOutlayCodeT.Service.codOutlayCodeService>()
                .RegisterType<codBgtOriginT.Interface.Service.IcodBgtOriginService, codBgtOriginT.Service.codBgtOriginService>()
                .RegisterType<codAccKindNameT.Interface.Service.IcodAccKindNameService, codAccKindNameT.Service.codAccKindNameService>()
                .RegisterType<codBizNameT.Interface.Service.IcodBizNameService, codBizNameT.Service.codBizNameService>();
        }

        /// <summary>
        /// 頁面執行前注入 [Dependency] 屬性
        /// </summary>
        protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            Page page = Context.Handler as Page;
            // Handlers that are not pages, such as .ashx handlers, are left untouched.
            if (page != null) container.BuildUp(page.GetType(), page);
        }
    }
}
