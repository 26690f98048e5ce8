/*
 * Builds and lays out the viewer's graph of pages from parsed page data. The constructor keeps
 * only the pages and elements that a trigger action links in either direction, creates a component
 * for each one, and places them on a circle. It then counts how many page-level triggers point at
 * each page. DrawPageComponent adds the components' background canvases to a given canvas.
 * UpdatePageCompPosition runs a force-based relaxation that pushes overlapping pages apart, pulls
 * linked pages together and keeps them near the top-left; the results are written back only to
 * components whose own autoUpdate flag is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TriggerActionsViewer.Data;
using System.Linq;
using TriggerActionsViewer.Utils;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;

namespace TriggerActionsViewer.Component
{
    /// <summary>
    /// Owns the PageComponent list for one loaded file. Every trigger target is resolved by
    /// comparing the trigger's target page name with each component's linked name.
    /// </summary>
    class PageComponentManager
    {
        /// <summary>
        /// The caller's page list, which the creation checks scan again for each page to find
        /// triggers that target a given page or element.
        /// </summary>
        private List<PageData> pageDataList;
        /// <summary>
        /// Holds components in the same order as their pages in pageDataList, minus the skipped
        /// pages; that order matters because index i sets the angle in SetPageComponentPosition.
        /// </summary>
        private List<PageComponent> PageCompList;
        private PageComponent _selectedPageComp;
        public PageComponent SelectedPageComp
        {
            get { return _selectedPageComp; }
            set
            {
                // Clears the highlight on the previous selection before switching, so at most one
                // thumbnail shows as selected; the new value is dereferenced, so it must not be
                // null.
                if (_selectedPageComp != null)
                    _selectedPageComp.SetSelectedThumbnail(false);
                _selectedPageComp = value;
                _selectedPageComp.SetSelectedThumbnail(true);
            }
        }
        /// <summary>
        /// Starts true; when false, UpdatePageCompPosition returns at once and leaves every
        /// position as it is.
        /// </summary>
        bool _autoUpdate = true;
        /* INTERFACE METHODs ----------------------------------------------------------------------start */
        #region 
        public PageComponentManager(List<PageData> sl, string fileName)
        {
            // Keeps a reference to the caller's list, not a copy. Components are built only once,
            // here, so pages added to that list later get no component.
            pageDataList = sl;
            PageCompList = new List<PageComponent>();
            CreatePageComponent(fileName);
        }

        /// <summary>
        ///  selected된 Page의 인덱스를 리턴한다.
        /// </summary>
        public uint GetSelectedPageIndex()
        {
            uint iPageIndex;
            if (SelectedPageComp != null)
                iPageIndex = (uint)SelectedPageComp.GetLinkedPageCompIndex();
            else
            {
                // With nothing selected, falls back to the application-wide "SelectedPageIndex"
                // property. That property must be set and must hold a boxed int, because the value
                // is unboxed to int before the conversion to uint.
                iPageIndex = (uint)(int)Application.Current.Properties["SelectedPageIndex"];
            }
            return iPageIndex;
        }

        /// <summary>
        /// Turns the relaxation in UpdatePageCompPosition on or off; it does not change each
        /// component's own autoUpdate flag, which separately decides whether computed positions are
        /// applied.
        /// </summary>
        public void SetAutoUpdate(bool bauto)
        {
             _autoUpdate = bauto;
        }
        // 페이지 컴포넌트를 캔버스에 그림
        public void DrawPageComponent(Canvas cv)
        {
            // WPF lets a UI element have only one parent panel, so adding the same background
            // canvases a second time, to this or another canvas, throws. Components are added in
            // list order, which sets their drawing order.
            for (int i = 0; i < PageCompList.Count; i++)
            {
                cv.Children.Add(PageCompList[i].GetBackgroundCanvas());
            }
        }

        #endregion
        /* INTERFACE METHODs ------------------------------------------------------------------------------end */
        #region

        // 뷰어에 표시할 페이지 컴포넌트를 생성할지 판독
        private bool CheckPageCompCreating(PageData pd)
        {
            // A page is shown if it or one of its elements has a trigger action, or if any page or
            // element elsewhere targets it. Pages with no link in either direction get no
            // component.
            // 페이지에 triggerAction이 있으면 생성
            if(pd.GetTriggerActionDataList() != null && pd.GetTriggerActionDataList().Count > 0)
            {
                // Any trigger action on the page itself is enough; an empty list counts as none.
                return true;
            }
            // 페이지에 엘리멘트가 있고 엘리먼트에 triggerAction이 있으면 생성
            if(pd.GetElementDataList() != null)
            {
                // The page's own elements are checked before the scan of every page below.
                foreach(ElementData ed in pd.GetElementDataList())
                {
                    if(ed.GetTriggerActionDataList() != null && ed.GetTriggerActionDataList().Count > 0)
                    {
                        return true;
                    }
                }
            }
            // 페이지에 타겟 페이지가 되는 트리거액션이 있으면 생성
            foreach (PageData curPageData in pageDataList)
            {
                if(curPageData.GetTriggerActionDataList() != null)
                {
                    foreach(TriggerActionData tad in curPageData.GetTriggerActionDataList())
                    {
                        // Names are compared with ==, which is ordinal and case-sensitive, so
                        // "Page1" and "page1" are different targets.
                        if(tad.GetTargetPageName() == pd.GetPageName())
                        {
                            return true;
                        }
                    }
                }
                // 페이지가 타겟인 엘리먼트가 있으면 생성
                if (curPageData.GetElementDataList() != null)
                {
                    // Triggers on the elements of any page count as incoming links too, so a page
                    // reached only from an element elsewhere still gets a component.
                    foreach (ElementData ed in curPageData.GetElementDataList())
                    {
                        if (ed.GetTriggerActionDataList() != null)
                        {
                            foreach (TriggerActionData tad in ed.GetTriggerActionDataList())
                            {
                                if (tad.GetTargetPageName() == pd.GetPageName())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // A page with no link in either direction returns false, and its elements are then
            // never checked.
            return false;
        }
        // 뷰어에 표시할 엘리멘트 컴포넌트를 생성할지 판독
        private bool CheckEleCompCreating(PageData pd, ElementData ed)
        {
            // 엘리먼트에 트리거액션이 있으면 생성
            if(ed.GetTriggerActionDataList() != null && ed.GetTriggerActionDataList().Count > 0)
            {
                // Applies the same first rule as for pages, to one element: its own triggers are
                // enough.
                return true;
            }
            // 엘리먼트가 타겟인 트리거액션이 있으면 생성
            foreach(PageData curPageData in pageDataList)
            {
                if(curPageData.GetTriggerActionDataList() != null)
                {
                    foreach(TriggerActionData tad in curPageData.GetTriggerActionDataList())
                    {
                        // An incoming link must name both this page and this element. A trigger
                        // with no target element name only targets pages; for example, target page
                        // "A" with a null element matches no element of A.
                        if(tad.GetTargetElementName() != null && tad.GetTargetPageName() == pd.GetPageName() && tad.GetTargetElementName() == ed.GetElementName())
                        {
                            return true;
                        }
                    }
                }
                // Element-level triggers on every page are searched in the same way as page-level
                // ones.
                if (curPageData.GetElementDataList() != null)
                {
                    foreach (ElementData curEleData in curPageData.GetElementDataList())
                    {
                        if (curEleData.GetTriggerActionDataList() != null)
                        {
                            foreach (TriggerActionData tad in curEleData.GetTriggerActionDataList())
                            {
                                if (tad.GetTargetElementName() != null && tad.GetTargetPageName() == pd.GetPageName() && tad.GetTargetElementName() == ed.GetElementName())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // An element with no triggers and no incoming trigger aimed at it is left out, even
            // when its page is shown.
            return false;
        }
        /// <summary>
        /// 
        ///  GetPageDataList를 통해 리스트화된 Page정보를 읽고 PageComponent를 생성한다.
        /// PageComponent는 Element리스트 정보를 가지며 Element리스트를 통해 Element 정보를 불러와 
        /// 최종적으로 ElementComponent를 생성한다.
        /// </summary>
        private void CreatePageComponent(string fileName)
        {
            // Logs the number of parsed pages before filtering, through the error log.
            UserLog.GetInstance().ErrorLog("PageComponentManager - CreatePageComponent() : PageDataList Count = " + pageDataList.Count);

            for (int i = 0; i < pageDataList.Count; i++)
            {
                PageData pd = pageDataList[i];
                
                // Each page is tested against the whole pageDataList, so a page can be kept
                // because a later page targets it.
                if (CheckPageCompCreating(pd))
                {
                    // fileName is passed through to each component; this class does not use it
                    // otherwise.
                    PageComponent pc = new PageComponent(pd, fileName);
                    PageCompList.Add(pc);

                    if (pd.GetElementDataList() != null)
                    {
                        // Elements keep the order of the page's element list, and null entries are
                        // skipped.
                        foreach (ElementData ed in pd.GetElementDataList())
                        {
                            if (ed != null && CheckEleCompCreating(pd, ed))
                            {
                                pc.CreateElement(ed);
                            }
                        }
                    }
                }
            }
            // Placement runs after every component exists, since it walks the finished list.
            SetPageComponentPosition();
            // Counting runs last because each trigger's target is looked up by name among all
            // components, which only works once the list is complete.
            InitTriggerRefCount();
        }

        /// <summary>
        /// 
        ///  각 PageComponent에 연결 되어있는 TriggerAction들을 돌며
        ///  TriggerAction이 가는 페이지의 리턴 수를 1증가 시킨다.
        ///  
        /// 각 page가 렌더링 되는 순서는 아무 규칙이 없으며 보여지는 UI또한 에디터와 무관하다.
        /// 따라서 pageDataList를 돌며 page를 생성할 때는 바로 목적지의 정보를 참조할 없고
        /// 화면에 표시되는 위치또한 임의의 위치임으로 다음 단계로 넘어가 triggerGo 생성시 교정 될 수 있음을 명시한다.
        /// 
        /// </summary>
        private void InitTriggerRefCount()
        {
            for (int i = 0; i < PageCompList.Count; i++)
            {
                // Only page-level trigger components are counted here; element triggers do not
                // raise a target's _refNum.
                List<TriggerActionComponent> tacompList = PageCompList[i].GetTriggerObjectList();

                for (int j = 0; j < tacompList.Count; j++)
                {
                    TriggerActionData tad = tacompList[j].GetLinkedTriggerAction();

                    string targetName = tad.GetTargetPageName();
                    // Find returns the first component whose linked name matches, so any duplicate
                    // names all credit the first one; triggers aimed at pages with no component
                    // are ignored.
                    PageComponent targetPageComp = PageCompList.Find(c => c.GetLinkedCompName() == targetName);

                    if(targetPageComp != null)
                    {
                        targetPageComp._refNum++;
                        // Each target's count is capped at 100, which also bounds its weight in
                        // the repulsion formula of UpdatePageCompPosition.
                        if (targetPageComp._refNum > 100)
                        {
                            targetPageComp._refNum = 100;
                        }
                    }
                }
            }
        }

        // 페이지 컴포넌트의 좌표를 초기화
        public void SetPageComponentPosition()
        {
            // Places component i at an angle of i radians on a circle of radius 200 centred on
            // (200, 200), so left and top stay between 0 and 400. For example, i = 0 gives (400,
            // 200) and i = 1 gives about (308.1, 368.3). Because the angle steps by whole radians,
            // the points never repeat but are unevenly spaced.
            int radius = 200;
            for (int i = 0; i < PageCompList.Count; i++)
            {
                PageCompList[i].SetBackgroundLeft(Math.Cos(i) * radius + radius);
                PageCompList[i].SetBackgroundTop(Math.Sin(i) * radius + radius);
            }
        }

        /// <summary>
        /// Returns the live internal list, so callers see, and can change, the manager's own
        /// components.
        /// </summary>
        public List<PageComponent> GetPageCompList() 
        {
            return PageCompList;
        }

        public Point GetMaxPosOfPageComponents()
        {
            // Finds the bounding box's far corner from the right and bottom edges of all
            // backgrounds; with no components the result is (0, 0).
            double maxPosX = 0;
            double maxPosY = 0;
            for(int i=0; i< PageCompList.Count; i++)
            {
                double posX = PageCompList[i].GetBackgroundLeft() + PageCompList[i].GetBackgroundWidth();
                if (posX > maxPosX) maxPosX = posX;

                double posY = PageCompList[i].GetBackgroundTop() + PageCompList[i].GetBackgroundHeight();
                if (posY > maxPosY) maxPosY = posY;
            }
            return new Point(maxPosX, maxPosY);
        }

        public Point GetMinPosOfPageComponents()
        {
            // Finds the smallest left and top over all components; with no components, both stay
            // at Double.MaxValue.
            double minPosX = Double.MaxValue;
            double minPosY = Double.MaxValue;
            for (int i = 0; i < PageCompList.Count; i++)
            {
                double posX = PageCompList[i].GetBackgroundLeft();
                if (posX < minPosX) minPosX = posX;

                double posY = PageCompList[i].GetBackgroundTop();
                if (posY < minPosY) minPosY = posY;
            }
            return new Point(minPosX, minPosY);
        }

        // 페이지와 엘리먼트가 가지는 트리거액션 컴포넌트의 수
        private int GetTriggerActionComponentCountOfPageAndElement(PageComponent pc)
        {
            // Adds the page-level trigger components to those of every element of pc; a null pc
            // gives 0.
            if (pc == null) return 0;

            int totalCount = pc.GetTriggerObjectList().Count;
            if (pc.GetElementComponentList() != null)
            {
                int eleCount = 0;
                foreach (ElementComponent eCom in pc.GetElementComponentList())
                {
                    eleCount += eCom.GetTriggerActionCompList().Count;
                }
                totalCount += eleCount;
            }
            return totalCount;
        }


        /// <summary>
        /// A fixed palette of 30 colours, parsed from hex strings when the class is first used;
        /// because it is static, every manager shares the same list.
        /// </summary>
        public static List<Color> ColorList = new List<Color>
        {
            (Color)ColorConverter.ConvertFromString("#cd524e"),
            (Color)ColorConverter.ConvertFromString("#62ab0b"),
            (Color)ColorConverter.ConvertFromString("#d88400"),
            (Color)ColorConverter.ConvertFromString("#8346b2"),
            (Color)ColorConverter.ConvertFromString("#358ad3"),
            (Color)ColorConverter.ConvertFromString("#156c13"),
            (Color)ColorConverter.ConvertFromString("#df6900"),
            (Color)ColorConverter.ConvertFromString("#a11b0d"),
            (Color)ColorConverter.ConvertFromString("#ec8123"),
            (Color)ColorConverter.ConvertFromString("#1f5daa"),
            (Color)ColorConverter.ConvertFromString("#a05c0b"),
            (Color)ColorConverter.ConvertFromString("#952b6d"),
            (Color)ColorConverter.ConvertFromString("#4e75a7"),
            (Color)ColorConverter.ConvertFromString("#0da852"),
            (Color)ColorConverter.ConvertFromString("#ef617a"),
            (Color)ColorConverter.ConvertFromString("#986d4d"),
            (Color)ColorConverter.ConvertFromString("#005b7d"),
            (Color)ColorConverter.ConvertFromString("#487278"),
            (Color)ColorConverter.ConvertFromString("#5e1679"),
            (Color)ColorConverter.ConvertFromString("#c2250b"),
            (Color)ColorConverter.ConvertFromString("#25276f"),
            (Color)ColorConverter.ConvertFromString("#9c324b"),
            (Color)ColorConverter.ConvertFromString("#036903"),
            (Color)ColorConverter.ConvertFromString("#742f2f"),
            (Color)ColorConverter.ConvertFromString("#039254"),
            (Color)ColorConverter.ConvertFromString("#007f81"),
            (Color)ColorConverter.ConvertFromString("#553f32"),
            (Color)ColorConverter.ConvertFromString("#999829"),
            (Color)ColorConverter.ConvertFromString("#523abb"),
            (Color)ColorConverter.ConvertFromString("#6f607b")
        };

        public void UpdatePageCompPosition()
        {
            // Returns without touching anything while auto update is off.
            if (!_autoUpdate) return;

            double dfMinX = Double.MaxValue;
            double dfMinY = Double.MaxValue;
            // These are the target margins: when the leftmost or topmost component sits farther
            // than 50 or 25 from the origin, the whole layout is nudged back toward them.
            double dfXStart = 50;
            double dfYStart = 25;

            for (int i = 0; i < PageCompList.Count; i++)
            {
                if (PageCompList[i] != null)
                {
                    // Working positions start from the current canvas positions, so each call
                    // continues from wherever the user or a previous call left the components.
                    double x = PageCompList[i].GetBackgroundLeft();
                    double y = PageCompList[i].GetBackgroundTop();
                    PageCompList[i].xPos = x;
                    PageCompList[i].yPos = y;

                    if (dfMinX > x) dfMinX = x;
                    if (dfMinY > y) dfMinY = y;
                }
            }

            int iMaxCount = 0;
            // Runs 200 relaxation passes. Components are moved in place within a pass, so later
            // components see the already-moved positions of earlier ones. v1 acts as a velocity
            // that is damped but never cleared in this method, so it carries over between passes
            // and between calls.
            for (int k = 0; k < 200; k++)
            {
                // The minimum is recomputed from the working positions on each pass, so the margin
                // nudge below reacts to the current layout.
                dfMinX = Double.MaxValue;
                dfMinY = Double.MaxValue;

                for (int i = 0; i < PageCompList.Count; i++)
                {
                    if (PageCompList[i] != null)
                    {
                        if (dfMinX > PageCompList[i].xPos) dfMinX = PageCompList[i].xPos;
                        if (dfMinY > PageCompList[i].yPos) dfMinY = PageCompList[i].yPos;
                    }
                }

                for (int i = 0; i < PageCompList.Count; i++)
                {
                    if (PageCompList[i] != null)
                    {
                        double xPos = PageCompList[i].xPos;
                        double yPos = PageCompList[i].yPos;
                        double dwidth = PageCompList[i].GetBackgroundWidth();
                        double dheight = PageCompList[i].GetBackgroundHeight();
                        int refCount = PageCompList[i]._refNum;
                        int tgCount = PageCompList[i].GetTriggerObjectList().Count;

                        for (int j = 0; j < PageCompList.Count; j++)
                        {
                            if ((PageCompList[j] != null) && (j != i))
                            {
                                double xRad = PageCompList[j].GetBackgroundWidth() / 2;
                                double yRad = PageCompList[j].GetBackgroundHeight() / 2;
                                double xCP = PageCompList[j].xPos + xRad;
                                double yCP = PageCompList[j].yPos + yRad;
                                Vector DisVector1 = new Vector(xPos - xCP, yPos - yCP);
                                Vector DisVector2 = new Vector((xPos + dwidth) - xCP, yPos - yCP);
                                Vector DisVector3 = new Vector(xPos - xCP, (yPos + dheight) - yCP);
                                Vector DisVector4 = new Vector((xPos + dwidth) - xCP, (yPos + dheight) - yCP);

                                // Repulsion applies only when this component's top-left corner is
                                // within 1000 of the other component's centre.
                                if (!(DisVector1.Length > 1000))
                                {
                                    // The force scale grows with how connected both components
                                    // are. With no triggers and no references on either, dfW =
                                    // 8000; with six in total, dfW = 8000 × 2.8 = 22400.
                                    double dfW = 8000 * (1 + 0.3 * (PageCompList[j].GetTriggerObjectList().Count + PageCompList[j]._refNum + tgCount + refCount));
                                    // Sums the inverse squared distances from the other
                                    // component's centre to this component's four corners. The +1
                                    // makes a corner exactly at the centre give 1 rather than
                                    // divide by zero. If all four corners are 100 away, the sum is
                                    // 4/10001 ≈ 0.0004, which times 8000 is about 3.2.
                                    double dfLength = (1 / ((DisVector1.Length * DisVector1.Length) + 1)
                                                                          + 1 / ((DisVector2.Length * DisVector2.Length) + 1)
                                                                          + 1 / ((DisVector3.Length * DisVector3.Length) + 1)
                                                                          + 1 / ((DisVector4.Length * DisVector4.Length) + 1));

                                    dfLength = dfLength * dfW;
                                    // Caps the push at dfW, which is reached when corners nearly
                                    // coincide with the other component's centre.
                                    if (dfLength > dfW)
                                    {
                                        dfLength = dfW;
                                    }

                                    // The push points along the sum of the four corner vectors,
                                    // away from the other component's centre. When that sum is
                                    // almost zero it is not normalised, so the tiny raw vector is
                                    // scaled and the push stays small.
                                    Vector resVector = DisVector1 + DisVector2 + DisVector3 + DisVector4;
                                    if (resVector.Length > 0.01) resVector.Normalize();
                                    resVector *= dfLength;

                                    PageCompList[i].v1 += resVector;
                                    iMaxCount++;
                                }
                            }
                        }

                        List<TriggerActionComponent> tcomList = PageCompList[i].GetTriggerObjectList();
                        for (int j = 0; j < tcomList.Count; j++)
                        {
                            TriggerActionComponent tcom = tcomList[j];
                            if (tcom != null)
                            {
                                TriggerActionData tad = tcom.GetLinkedTriggerAction();
                                if (tad != null)
                                {
                                    string targetName = tad.GetTargetPageName();
                                    PageComponent other = PageCompList.Find(c => c.GetLinkedCompName() == targetName);
                                    if (other != null)
                                    {
                                        // Each trigger from this page to a shown page adds a fixed
                                        // drift: the source moves left and up, the target right
                                        // and down. This favours links running left to right.
                                        double dfAddV = 0.5;
                                        PageCompList[i].v1.X += -dfAddV;
                                        PageCompList[i].v1.Y += -(dfAddV / 1.5);
                                        other.v1.X += dfAddV;
                                        other.v1.Y += (dfAddV / 2);
                                        double otherX = other.xPos;
                                        double otherY = other.yPos;

                                        Vector diffV = new Vector(otherX - xPos, otherY - yPos);

                                        // Adds a spring pull proportional to distance: after
                                        // normalisation the step is 0.0008 × distance, applied
                                        // toward each other at both ends. For example, two pages
                                        // 500 apart are each pulled 0.4.
                                        double factorW = 0.0008 * diffV.Length;

                                        if (diffV.Length > 0.01) diffV.Normalize();
                                        diffV *= factorW;
                                        PageCompList[i].v1 += diffV;
                                        other.v1 += -diffV;
                                        iMaxCount++;
                                    }
                                }
                            }
                        }


                        // Triggers on this page's elements attract their target pages exactly like
                        // page-level triggers.
                        List<ElementComponent> eComList = PageCompList[i].GetElementComponentList();
                        if (eComList != null)
                        {
                            foreach (ElementComponent eCom in eComList)
                            {
                                if (eCom != null)
                                {
                                    List<TriggerActionComponent> tcList = eCom.GetTriggerActionCompList();
                                    if (tcList != null)
                                    {
                                        for (int j = 0; j < tcList.Count; j++)
                                        {
                                            TriggerActionComponent tcom = tcList[j];
                                            if (tcom != null)
                                            {
                                                TriggerActionData tad = tcom.GetLinkedTriggerAction();
                                                if (tad != null)
                                                {
                                                    string targetName = tad.GetTargetPageName();
                                                    PageComponent other = PageCompList.Find(c => c.GetLinkedCompName() == targetName);
                                                    if (other != null)
                                                    {
                                                        double dfAddV = 0.5;
                                                        PageCompList[i].v1.X += -dfAddV;
                                                        PageCompList[i].v1.Y += -(dfAddV / 1.5);
                                                        other.v1.X += dfAddV;
                                                        other.v1.Y += (dfAddV / 2);
                                                        double otherX = other.xPos;
                                                        double otherY = other.yPos;

                                                        Vector diffV = new Vector(otherX - xPos, otherY - yPos);

                                                        double factorW = 0.0008 * diffV.Length;

                                                        if (diffV.Length > 0.01) diffV.Normalize();
                                                        diffV *= factorW;
                                                        PageCompList[i].v1 += diffV;
                                                        other.v1 += -diffV;
                                                        iMaxCount++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        {
                            // Keeps components near the visible top-left. Left of 0, x is pushed
                            // right by 1 − x × 0.01, so x = −50 gives 1.5. Between 0 and 30, it is
                            // pushed right and down by (30 − x) × 0.1, so x = 10 gives 2 on both
                            // axes. Beyond that, 10/(x + 10) − x/1920 turns into a pull back to
                            // the left once x exceeds about 134.
                            double dfLimitV = 30;
                            if (xPos < 0)
                                PageCompList[i].v1.X += 1 - (xPos * 0.01);
                            else if (xPos < dfLimitV)
                            {
                                double dfTempValue = (dfLimitV - xPos) * 0.1;
                                PageCompList[i].v1.X += dfTempValue;
                                PageCompList[i].v1.Y += dfTempValue;
                            }
                            else
                                PageCompList[i].v1.X += 10 / (PageCompList[i].xPos + 10) - PageCompList[i].xPos / 1920;

                            // Uses the same bands vertically, except the middle band pushes down
                            // only. The far term divides by 1080, so the pull back upward starts
                            // near y = 99.
                            if (yPos < 0)
                                PageCompList[i].v1.Y += 1 - (yPos * 0.01);
                            else if (yPos < dfLimitV)
                                PageCompList[i].v1.Y += (dfLimitV - yPos) * 0.1;
                            else
                                PageCompList[i].v1.Y += 10 / (PageCompList[i].yPos + 10) - PageCompList[i].yPos / 1080;

                            // Damping scales velocity by 0.7 with no triggers and by less for
                            // busier pages; for example, three triggers give 0.7 / 1.3 ≈ 0.54, so
                            // highly linked pages move more slowly.
                            PageCompList[i].v1 *= 0.7 / (1 + 0.1 * tgCount);

                            // This nudge comes after damping, so it is not reduced on this pass: a
                            // leftmost x of 150 adds (50 − 150) / 50 = −2 to every component.
                            if (dfMinX > dfXStart) PageCompList[i].v1.X += (dfXStart - dfMinX) / 50;
                            if (dfMinY > dfYStart) PageCompList[i].v1.Y += (dfYStart - dfMinY) / 50;

                            // A NaN would otherwise pass into the stored positions and from there
                            // into every later force.
                            if (Double.IsNaN(PageCompList[i].v1.X)) PageCompList[i].v1.X = 0;
                            if (Double.IsNaN(PageCompList[i].v1.Y)) PageCompList[i].v1.Y = 0;

                            xPos += PageCompList[i].v1.X;
                            yPos += PageCompList[i].v1.Y;

                            PageCompList[i].xPos = xPos;
                            PageCompList[i].yPos = yPos;
                        }
                    }
                }
            }
            iMaxCount++;
            for (int i = 0; i < PageCompList.Count; i++)
            {
                // Only components whose own autoUpdate is true get the computed position. The
                // others keep their canvas place, though their working xPos and yPos still moved
                // and shaped the forces on the rest.
                if ((PageCompList[i] != null) && (PageCompList[i].autoUpdate == true))
                {
                    PageCompList[i].SetBackgroundLeft(PageCompList[i].xPos);
                    PageCompList[i].SetBackgroundTop(PageCompList[i].yPos);
                }
            }
        }


        #endregion
    }
}
