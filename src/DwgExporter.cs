/*
 * Exports the floor of the active 2D view to a DWG file through the Teigha database API. The
 * one-argument DoExport reads an install folder from the machine registry, opens the template
 * 0.dwg found there and passes the database to the two-argument DoExport. That method first adds
 * text styles, a dimension style, layers and linetypes. It then walks beams, columns, walls,
 * dimensions and the other view elements, appending lines, circles, aligned dimensions and texts
 * to model space. Each entity gets its layer from LayerFromPenIndex, which reuses a layer named
 * after the pen's line style or builds one with LayerFromLineStyle, and falls back to layer 0 on
 * any error. Saving to fileName is the last step.
 */
using System;
using EBCore;
using GuiDB;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;

namespace ExportDWG
{
    /// <summary>
    /// The only state an instance keeps is the output path, so calling DoExport again on the same
    /// instance writes to the same file.
    /// </summary>
    public class DwgExporter
    {
        /// <summary>
        /// Target path handed to dbase.SaveAs once every entity has been appended.
        /// </summary>
        public string fileName;//No#.dwg
        public DwgExporter(string fileName)
        {
            this.fileName = fileName;
        }
        /// <summary>
        /// Adds three dashed linetypes to Dbase. The last argument of DASHED2 (9.525) is half that
        /// of DASHED (19.05), and that of DASHEDX2 (38.1) is twice it, matching the (.5x) and (2)
        /// in their descriptions.
        /// </summary>
        public void InitialLineTypes(Teigha.DatabaseServices.Database Dbase)
        {
            DwgTools.CreateLinetype(Dbase, "DASHED", "Dashed __ __ __ __ __ __ __ __ __ __ __ __ __ _", false, 2, 19.05);
            DwgTools.CreateLinetype(Dbase, "DASHED2", "Dashed(.5x) _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _", false, 2, 9.525);
            DwgTools.CreateLinetype(Dbase, "DASHEDX2", "Dashed(2) ____  ____  ____  ____  ____  ___", false, 2, 38.1);
        }
        /// <summary>
        /// Adds text styles S_3, S_5 and S_7 with the same two shape fonts. They differ only in the
        /// first number and its 0.7 multiple, for example 450 and 315 for S_3. Every text and the
        /// dimension style later use S_3, so this must run before InitialDimStyles and before any
        /// text is written.
        /// </summary>
        public void InitialTextStyle(GuiTextStyleManage tsManager, Teigha.DatabaseServices.Database Dbase)
        {
            DwgTools.CreateStyle(Dbase, "S_3", "hz.shx", "xnt13.shx", 450, 450 * 0.7, 0, 0.7, false);
            DwgTools.CreateStyle(Dbase, "S_5", "hz.shx", "xnt13.shx", 600, 600 * 0.7, 0, 0.7, false);
            DwgTools.CreateStyle(Dbase, "S_7", "hz.shx", "xnt13.shx", 700, 700 * 0.7, 0, 0.7, false);
        }
        public void InitialLayers(GuiLineStyleManage lsManager, Teigha.DatabaseServices.Database Dbase)
        {
            // Builds one layer per entry of the line style list, in list order, before any entity
            // is drawn. Because LayerFromLineStyle catches its own exceptions, one bad entry does
            // not stop the loop.
            foreach(GuiLineStyle lst in lsManager.LineStyleInfoList)
            {
                LayerFromLineStyle(lst, Dbase);
            }
        }
        public void InitialDimStyles(Teigha.DatabaseServices.Database Dbase)
        {
            // GetTextStyle needs S_3 to exist already; DoExport ensures this by calling
            // InitialTextStyle first.
            ObjectId txtId = DwgTools.GetTextStyle(Dbase, "S_3");
            // Every aligned dimension exported later looks this style up by the same name,
            // ESB-100-100, so the two strings must stay equal.
            DwgTools.CreateDimStyle(Dbase, "ESB-100-100", txtId, Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 7));

        }
        /// <summary>
        /// Builds a layer from one line style. The name comes from ExportName, the color from the
        /// first pen's RGB, and the lineweight from LineWidth. StyleIndex sets the linetype and may
        /// override the lineweight. Any exception, such as a style with no pens, returns the id of
        /// layer 0 instead.
        /// </summary>
        private ObjectId LayerFromLineStyle(GuiLineStyle lst, Teigha.DatabaseServices.Database Dbase)
        {
            try
            {
                Teigha.Colors.Color ttc =Teigha.Colors.Color.FromRgb(lst.pen[0].Color.R, lst.pen[0].Color.G, lst.pen[0].Color.B);
                LineWeight llw = LineWeight.LineWeight000;
                // LineWidth is scaled by 100 and rounded to an int, so 0.25 becomes 25 and maps to
                // LineWeight025. Convert.ToInt32 rounds halves to even, so 0.125 gives 12, which
                // has no case. Any value without a case, such as 0.33 giving 33, keeps
                // LineWeight000.
                switch (Convert.ToInt32(100*lst.LineWidth))
                {
                    case 5:
                        llw = LineWeight.LineWeight005;
                        break;
                    case 9:
                        llw = LineWeight.LineWeight009;
                        break;
                    case 13:
                        llw = LineWeight.LineWeight013;
                        break;
                    case 15:
                        llw = LineWeight.LineWeight015;
                        break;
                    case 18:
                        llw = LineWeight.LineWeight018;
                        break;
                    case 20:
                        llw = LineWeight.LineWeight020;
                        break;
                    case 25:
                        llw = LineWeight.LineWeight025;
                        break;
                    case 30:
                        llw = LineWeight.LineWeight030;
                        break;
                    case 35:
                        llw = LineWeight.LineWeight035;
                        break;
                    case 40:
                        llw = LineWeight.LineWeight040;
                        break;
                    case 50:
                        llw = LineWeight.LineWeight050;
                        break;
                    case 53:
                        llw = LineWeight.LineWeight053;
                        break;
                    case 60:
                        llw = LineWeight.LineWeight060;
                        break;
                    case 70:
                        llw = LineWeight.LineWeight070;
                        break;
                    case 80:
                        llw = LineWeight.LineWeight080;
                        break;
                    case 90:
                        llw = LineWeight.LineWeight090;
                        break;
                    case 100:
                        llw = LineWeight.LineWeight100;
                        break;
                    case 106:
                        llw = LineWeight.LineWeight106;
                        break;
                    case 120:
                        llw = LineWeight.LineWeight120;
                        break;
                    case 140:
                        llw = LineWeight.LineWeight140;
                        break;
                    case 158:
                        llw = LineWeight.LineWeight158;
                        break;
                    case 200:
                        llw = LineWeight.LineWeight200;
                        break;
                    case 211:
                        llw = LineWeight.LineWeight211;
                        break;
                }
                string lname = "Continuous";
                // StyleIndex chooses the linetype name. Indices 2 to 5 also replace the
                // width-based lineweight with LineWeight020 or LineWeight040, whatever LineWidth
                // was. An index outside 0 to 7 keeps Continuous and the width-based lineweight.
                switch (lst.StyleIndex)
                {
                    case 0:
                        lname = "Continuous";
                        break;
                    case 1:
                        lname = "DASHED";
                        break;
                    case 2:
                        lname = "Continuous";
                        llw = LineWeight.LineWeight020;
                        break;
                    case 3:
                        lname = "DASHED";
                        llw = LineWeight.LineWeight020;
                        break;
                    case 4:
                        lname = "Continuous";
                        llw = LineWeight.LineWeight040;
                        break;
                    case 5:
                        lname = "DASHED";
                        llw = LineWeight.LineWeight040;
                        break;
                    case 6:
                        // DASHDOT and DIVIDE are referred to by name only; InitialLineTypes adds
                        // only the three DASHED variants.
                        lname = "DASHDOT";
                        break;
                    case 7:
                        lname = "DIVIDE";
                        break;
                }
                return DwgTools.CreateLayer(Dbase, lst.ExportName, ttc, Teigha.DatabaseServices.ObjectId.Null, llw, lst.IfPrint, lname);
            }
            catch(Exception e)
            {
                return DwgTools.GetLayer(Dbase, "0");
            }
        }
        /// <summary>
        /// Maps a pen index to a layer by its position in LineStyleInfoList. If the layer table
        /// already holds a layer named by that style's ExportName, that layer is reused; otherwise
        /// a new one is built from the style. An index out of range, or any other exception, yields
        /// layer 0.
        /// </summary>
        private ObjectId LayerFromPenIndex(int penIndex, GuiLineStyleManage lsManager,LayerTable layer, Teigha.DatabaseServices.Database Dbase)
        {
            try
            {
                GuiLineStyle gls = lsManager.LineStyleInfoList[penIndex];
                string lname = gls.ExportName;
                if (layer.Has(lname))
                {
                    return layer[lname];
                }
                else
                {
                    //un recorded Line style definition found,
                    //use dynamic generated layer
                    return LayerFromLineStyle(gls, Dbase);
                }
            }
            catch(Exception e)
            {
                return DwgTools.GetLayer(Dbase, "0");
            }
        }
        /// <summary>
        /// Prepares the Teigha services and the template database, then delegates the actual
        /// export. Every exception, including one from reading the registry or from the export
        /// itself, is caught here and shown to the user with the prefix "11 ".
        /// </summary>
        public void DoExport(EBDB EbDb)
        {
            try
            {
                //Check the OS environment registry
                Microsoft.Win32.RegistryKey rk;
                // The registry view follows the operating system's bitness, not the process's, so
                // a 32-bit process on 64-bit Windows still reads the 64-bit view.
                if (Environment.Is64BitOperatingSystem)   //than go 64bit pos
                {
                    rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                };
                // OpenSubKey returns null when the key is absent, and GetValue returns null when
                // Path is absent. Either case ends in a NullReferenceException, which the catch
                // below reports.
                var EasyBimKeyPath = rk.OpenSubKey(@"SOFTWARE\\EasyBIM");
                // FD_Path is the folder that must contain the template 0.dwg read below.
                string FD_Path = EasyBimKeyPath.GetValue("Path").ToString();
                EasyBimKeyPath.Close();
                rk.Close();
                Teigha.Runtime.Services.odActivate("YOUR_ODA_ACTIVATION_USER_INFO", "YOUR_ODA_ACTIVATION_KEY");



                // The services object and the database are disposed when this block ends, after
                // the inner DoExport has saved the file.
                using (Teigha.Runtime.Services svcs = new Teigha.Runtime.Services())
                using (Database dbase = new Database(false, false))
                {
                    // The output starts from the template drawing 0.dwg in the install path and not
                    // from an empty database, so the template's layers, linetypes and styles carry over.
                    dbase.ReadDwgFile(Path.Combine(FD_Path, "0.dwg"), System.IO.FileShare.ReadWrite, false, null);

                    DoExport(EbDb, dbase);
                    
                }
               
            }catch(Exception e)
            {
                EbDb.UIGuideDialog("11 " + e.Message);
            }
        }
        /// <summary>
        /// Writes the floor of the active 2D view into dbase and saves it to fileName. It catches
        /// nothing: a failure reaches the caller as an exception.
        /// </summary>
        public void DoExport(EBDB EbDb, Database dbase)
        {
            GuiLineStyleManage lsManager = EbDb.LineStyleManage;
            GuiTextStyleManage tsManager = EbDb.TextStyleManage;
            //Do initial setup for current dwg
            InitialTextStyle(tsManager, dbase);
            // InitialDimStyles looks up the S_3 style created on the line above, so these two
            // calls must stay in this order.
            InitialDimStyles(dbase);
            InitialLayers(lsManager, dbase);
            InitialLineTypes(dbase);

            //Export contents to dwg desc set
            BlockTable bTable = dbase.BlockTableId.GetObject(Teigha.DatabaseServices.OpenMode.ForWrite) as BlockTable;
                // The finally below releases the block table whether or not the entity export
                // succeeds. An exception still propagates to the caller.
                try
                {
                    // Only the active 2D view is exported. Beams, columns and walls come from its
                    // floor, while dimensions and all other entities come from the view's own
                    // element list.
                    GuiView cuView = EbDb.ActivView2D.GView;
                    GuiFloor cuFloor = cuView.GFloor;
                    EbDb.UICmdLine(cuView.ViewName,null,"DWGExport");
                    // The progress bar is toggled here and again at the very end, so the two calls
                    // form a pair.
                    EbDb.UIProgressBarOnOff();
                    ObjectId MsblockId = bTable[BlockTableRecord.ModelSpace];
                    
                    // The layer table is opened for reading only and serves as the name lookup in
                    // LayerFromPenIndex. Layers missing from it are created through DwgTools on
                    // Dbase.
                    using (LayerTable lTable = dbase.LayerTableId.GetObject(OpenMode.ForRead) as LayerTable)
                    using (BlockTableRecord MsBlock = MsblockId.GetObject(OpenMode.ForWrite) as BlockTableRecord)
                    {
                        #region BeamObjects
                        
                        EbDb.UIProgressBarSet(10);
                        EbDb.UICmdLine("导出所有的梁", null, "DWGExport");
                        int bmCount = 0;
                        // Each beam writes one Line per DbLine with z fixed at 0. bmCount only
                        // feeds the command-line message and numbers beams from 0.
                        foreach (GuiBeam bm in cuFloor.GBeams)
                        {
                            EbDb.UICmdLine("Beam NO. " + (bmCount++).ToString() + ", contains " + bm.Lines.Count.ToString() + " lines.", null, "DWGExport");
                            foreach (DbLine ln in bm.Lines)
                            {
                                using(Line ltLin = new Line())
                                {
                                    ltLin.StartPoint = new Point3d(ln.ptSt.X, ln.ptSt.Y, 0.000);
                                    ltLin.EndPoint = new Point3d(ln.ptEnd.X, ln.ptEnd.Y, 0.000);
                                    ltLin.LayerId = LayerFromPenIndex(ln.penIndex, lsManager, lTable, dbase);
                                    MsBlock.AppendEntity(ltLin);
                                }                             
                            }
                        };
                        #endregion
                        #region ColumnObjects
                        EbDb.UIProgressBarSet(30);
                        EbDb.UICmdLine("导出所有的柱", null, "DWGExport");
                        // Columns are written exactly as beams are, one Line per DbLine on the
                        // layer of its pen, without a per-element message.
                        foreach (GuiColumn cl in cuFloor.GColumns)
                        {
                            foreach (DbLine ln in cl.Lines)
                            {
                                using (Line ltLin = new Line())
                                {
                                    ltLin.StartPoint = new Point3d(ln.ptSt.X, ln.ptSt.Y, 0.000);
                                    ltLin.EndPoint = new Point3d(ln.ptEnd.X, ln.ptEnd.Y, 0.000);
                                    ltLin.LayerId = LayerFromPenIndex(ln.penIndex, lsManager, lTable, dbase);
                                    MsBlock.AppendEntity(ltLin);
                                }
                            }
                        };
                        #endregion
                        #region WallObjects
                        EbDb.UIProgressBarSet(50);
                        EbDb.UICmdLine("导出所有的墙", null, "DWGExport");
                        // Walls follow the same pattern as beams and columns.
                        foreach (GuiWall wl in cuFloor.GWalls)
                        {
                            foreach (DbLine ln in wl.Lines)
                            {
                                using (Line ltLin = new Line())
                                {
                                    ltLin.StartPoint = new Point3d(ln.ptSt.X, ln.ptSt.Y, 0.000);
                                    ltLin.EndPoint = new Point3d(ln.ptEnd.X, ln.ptEnd.Y, 0.000);
                                    ltLin.LayerId = LayerFromPenIndex(ln.penIndex, lsManager, lTable, dbase);
                                    MsBlock.AppendEntity(ltLin);
                                }
                            }
                        };
                        #endregion
                        #region 导出标注
                        EbDb.UICmdLine("导出所有的标注", null, "DWGExport");
                        int dimCount = 0;
                        // A GuiDim gives its points through ConPts. The first two are the measured
                        // points and the third places the dimension line. The element therefore
                        // needs at least three ConPts, and at least one line, because the layer
                        // comes from Lines[0].
                        foreach (DbElement aElem in cuView.GElements)
                        {
                            if (aElem is GuiDim)
                            {
                                dimCount++;
                                using(AlignedDimension dmLin=new AlignedDimension())
                                {
                                    dmLin.XLine1Point = new Point3d(aElem.ConPts[0].X, aElem.ConPts[0].Y, 0.000);
                                    dmLin.XLine2Point = new Point3d(aElem.ConPts[1].X, aElem.ConPts[1].Y, 0.000);
                                    dmLin.DimLinePoint = new Point3d(aElem.ConPts[2].X, aElem.ConPts[2].Y, 0.000);
                                    dmLin.DimensionStyle = DwgTools.GetDimStyle(dbase, "ESB-100-100");
                                    dmLin.LayerId = LayerFromPenIndex(aElem.Lines[0].penIndex, lsManager, lTable, dbase);
                                    MsBlock.AppendEntity(dmLin);
                                }
                            }
                        }
                        // The count reported here includes only GuiDim elements, not the
                        // dimensions written for SubReinStr_B below.
                        EbDb.UICmdLine("共计" + dimCount.ToString() + "个标注", null, "DWGExport");
                        #endregion
                        EbDb.UIProgressBarSet(70);

                        #region 导出所有的钢筋

                        EbDb.UICmdLine("导出其他图元", null, "DWGExport");
                        // This is a second pass over the same element list. GuiDim elements were
                        // handled above and are skipped. Every other element writes its lines, or
                        // for SubReinStr_B a dimension in their place, and then its circles and
                        // texts.
                        foreach (DbElement aElem in cuView.GElements)
                        {
                            if (aElem is GuiDim)
                            {
                                //GuiDim在上一步中已经处理
                            }
                            else
                            {
                                if (aElem is SubReinStr_B)
                                {
                                    // A SubReinStr_B becomes an aligned dimension instead of
                                    // lines. The ends of Lines[0] and Lines[1] are the measured
                                    // points, and the middle of Lines[2] places the dimension
                                    // line, so it needs at least three lines.
                                    using(AlignedDimension dmLin=new AlignedDimension())
                                    {
                                        dmLin.XLine1Point = new Point3d(aElem.Lines[0].ptEnd.X, aElem.Lines[0].ptEnd.Y, 0.000);
                                        dmLin.XLine2Point = new Point3d(aElem.Lines[1].ptEnd.X, aElem.Lines[1].ptEnd.Y, 0.000);
                                        dmLin.DimLinePoint = new Point3d(aElem.Lines[2].ptMid.X, aElem.Lines[2].ptMid.Y, 0.000);
                                        dmLin.DimensionStyle = DwgTools.GetDimStyle(dbase, "ESB-100-100");
                                        dmLin.LayerId = LayerFromPenIndex(aElem.Lines[0].penIndex, lsManager, lTable, dbase);
                                        // A single space as the dimension text shows no measured
                                        // value; an empty string would show the measurement
                                        // instead.
                                        dmLin.DimensionText = " ";
                                        MsBlock.AppendEntity(dmLin);
                                    }
                                }
                                else
                                {
                                foreach (DbLine ln in aElem.Lines)
                                {
                                    using (Line ltLin = new Line())
                                    {
                                        ltLin.StartPoint = new Point3d(ln.ptSt.X, ln.ptSt.Y, 0.000);
                                        ltLin.EndPoint = new Point3d(ln.ptEnd.X, ln.ptEnd.Y, 0.000);
                                        ltLin.LayerId = LayerFromPenIndex(ln.penIndex, lsManager, lTable, dbase);
                                        MsBlock.AppendEntity(ltLin);
                                    }
                                }
                                }
                                // Circles are written for every element except GuiDim,
                                // SubReinStr_B included, each on the layer of its own pen.
                                foreach(DbCircle cl in aElem.Circles)
                                {
                                    using(Circle ct=new Circle())
                                    {
                                        ct.Center = new Point3d(cl.CPt.X, cl.CPt.Y, 0.000);
                                        ct.Diameter = cl.Dia;
                                        ct.LayerId = LayerFromPenIndex(cl.penIndex, lsManager, lTable, dbase);
                                        MsBlock.AppendEntity(ct);
                                    }
                                }
                                // OffsetLen shifts a text at right angles to its direction and
                                // OffsetLen2 shifts it along that direction, both in drawing
                                // units.
                                double OffsetLen = 55.0;
                                double OffsetLen2 = 50.0;
                                foreach (DbText tx in aElem.Texts)
                                {
                                    using(DBText dbt=new DBText())
                                    {
                                        // The source angle is in degrees with the opposite sign to
                                        // the drawing's rotation, so 90 becomes minus pi/2.
                                        // dimAngRad is the direction at right angles to the text.
                                        double AngRad = -tx.Ang * Math.PI / 180.0;
                                        double dimAngRad = AngRad + Math.PI / 2;
                                        DbPt ptAli = new DbPt(tx.Pt.X, tx.Pt.Y);
                                        // HorAlign 0, 1 and 2 select center, left and right, and
                                        // VerAlign 0, 1 and 2 select middle, top and bottom.
                                        // Example: a text at (1000, 2000) with Ang 0, HorAlign 1
                                        // and VerAlign 0 gets MiddleLeft, with AngRad 0 and
                                        // dimAngRad pi/2, so its point becomes (1050, 2055).
                                        // Values outside 0 to 2 leave Justify as it is and the
                                        // point unshifted.
                                        if (tx.HorAlign == 0 && tx.VerAlign == 0)
                                        {
                                            dbt.Justify = AttachmentPoint.MiddleCenter;
                                            ptAli.X += OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y += OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        else if (tx.HorAlign == 1 && tx.VerAlign == 0)
                                        {
                                            dbt.Justify = AttachmentPoint.MiddleLeft;
                                            ptAli.X = ptAli.X + OffsetLen2 * Math.Cos(AngRad) + OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y = ptAli.Y + OffsetLen2 * Math.Sin(AngRad) + OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        else if (tx.HorAlign == 2 && tx.VerAlign == 0)
                                        {
                                            dbt.Justify = AttachmentPoint.MiddleRight;
                                            ptAli.X = ptAli.X - OffsetLen2 * Math.Cos(AngRad) + OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y = ptAli.Y - OffsetLen2 * Math.Sin(AngRad) + OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        else if (tx.HorAlign == 0 && tx.VerAlign == 1)
                                        {
                                            // TopCenter is the only case that keeps the source
                                            // point exactly.
                                            dbt.Justify = AttachmentPoint.TopCenter;
                                        }
                                        else if (tx.HorAlign == 1 && tx.VerAlign == 1)
                                        {
                                            dbt.Justify = AttachmentPoint.TopLeft;
                                            ptAli.X = ptAli.X + OffsetLen2 * Math.Cos(AngRad) + OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y = ptAli.Y + OffsetLen2 * Math.Sin(AngRad) + OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        else if (tx.HorAlign == 2 && tx.VerAlign == 1)
                                        {
                                            // TopRight shifts only backwards along the text, with
                                            // no shift at right angles to it.
                                            dbt.Justify = AttachmentPoint.TopRight;
                                            ptAli.X = ptAli.X - OffsetLen2 * Math.Cos(AngRad);
                                            ptAli.Y = ptAli.Y - OffsetLen2 * Math.Sin(AngRad);
                                        }
                                        else if (tx.HorAlign == 0 && tx.VerAlign == 2)
                                        {
                                            // All three bottom cases shift only at right angles to
                                            // the text by OffsetLen, never along it.
                                            dbt.Justify = AttachmentPoint.BottomCenter;
                                            ptAli.X += OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y += OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        else if (tx.HorAlign == 1 && tx.VerAlign == 2)
                                        {
                                            dbt.Justify = AttachmentPoint.BottomLeft;
                                            ptAli.X += OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y += OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        else if (tx.HorAlign == 2 && tx.VerAlign == 2)
                                        {
                                            dbt.Justify = AttachmentPoint.BottomRight;
                                            ptAli.X += OffsetLen * Math.Cos(dimAngRad);
                                            ptAli.Y += OffsetLen * Math.Sin(dimAngRad);
                                        }
                                        dbt.AlignmentPoint = new Point3d(ptAli.X, ptAli.Y, 0.000);
                                        dbt.Rotation = AngRad;
                                        dbt.TextString = tx.TextStr;
                                        // For each listed scale the height is 3.75 times the
                                        // number after "1d". For example, 150/4 = 37.5 for
                                        // VScale1d10, 150/1.6 = 93.75 for VScale1d25, 375 for
                                        // VScale1d100 and 937.5 for VScale1d250. Any other scale
                                        // gets the VScale1d100 height.
                                        switch (cuView.ViewScale)
                                        {
                                            case ViewScaleType.VScale1d10:
                                                dbt.Height = 150.0 / 4.0;
                                                break;
                                            case ViewScaleType.VScale1d25:
                                                dbt.Height = 150.0 / 1.6;
                                                break;
                                            case ViewScaleType.VScale1d50:
                                                dbt.Height = 150.0 / 0.8;
                                                break;
                                            case ViewScaleType.VScale1d100:
                                                dbt.Height = 375.0;
                                                break;
                                            case ViewScaleType.VScale1d125:
                                                dbt.Height = 468.75;
                                                break;
                                            case ViewScaleType.VScale1d150:
                                                dbt.Height = 562.5;
                                                break;
                                            case ViewScaleType.VScale1d200:
                                                dbt.Height = 750.0;
                                                break;
                                            case ViewScaleType.VScale1d250:
                                                dbt.Height = 937.5;
                                                break;
                                            default:
                                                dbt.Height = 375.0;
                                                break;
                                        }
                                        dbt.WidthFactor = 0.65;
                                        // Every text uses S_3, whatever its element or the view
                                        // scale; only the height set above varies.
                                        dbt.TextStyleId = DwgTools.GetTextStyle(dbase, "S_3");//设定了固定的文字样式
                                        // A text's layer depends on its element's type, not on a
                                        // pen of its own: pen indices 16 to 20 for the five
                                        // reinforcement types. A text of any other element type
                                        // keeps the layer a new DBText starts with.
                                        if (aElem is FocusReinStr_B)
                                        {
                                            dbt.LayerId = LayerFromPenIndex(16, lsManager, lTable, dbase);
                                        }
                                        else if (aElem is SubReinStr_B)
                                        {
                                            dbt.LayerId = LayerFromPenIndex(17, lsManager, lTable, dbase);
                                        }
                                        else if (aElem is AddReinStr_B)
                                        {
                                            dbt.LayerId = LayerFromPenIndex(18, lsManager, lTable, dbase);
                                        }
                                        else if (aElem is TopReinStr_B)
                                        {
                                            dbt.LayerId = LayerFromPenIndex(19, lsManager, lTable, dbase);
                                        }
                                        else if (aElem is BotReinStr_B)
                                        {
                                            dbt.LayerId = LayerFromPenIndex(20, lsManager, lTable, dbase);
                                        }
                                        MsBlock.AppendEntity(dbt);
                                        // Annotative is switched off only after the text has been
                                        // appended to model space.
                                        dbt.Annotative = AnnotativeStates.False;
                                    }
                                    // A text with TypeIndex 9 also writes its TextRec.Line_D as a
                                    // separate Line on the layer for pen 19, whatever the element
                                    // type.
                                    if(tx.TypeIndex == 9)
                                    {
                                        using(Line ltLin = new Line())
                                        {
                                            ltLin.StartPoint = new Point3d(tx.TextRec.Line_D.ptSt.X, tx.TextRec.Line_D.ptSt.Y, 0.000);
                                            ltLin.EndPoint = new Point3d(tx.TextRec.Line_D.ptEnd.X, tx.TextRec.Line_D.ptEnd.Y, 0.000);
                                            ltLin.LayerId = LayerFromPenIndex(19, lsManager, lTable, dbase);
                                            MsBlock.AppendEntity(ltLin);
                                        }
                                    }
                                }
                            }
                        };
                        #endregion
                    }
                }
                finally
                {
                    // Runs even when an entity fails to export, so the block table opened for
                    // write is released before the exception leaves this method.
                    if (bTable != null)
                        bTable.Dispose();

                }
            // Saving happens only after every entity is appended and the block table is released.
            EbDb.UIProgressBarSet(90);
            EbDb.UICmdLine("写入文件",null,"DWGExport");
            // AC1800 sets the DWG format version of the written file.
            dbase.SaveAs(fileName, DwgVersion.AC1800);
            // The database is disposed here, so a caller must not use dbase after this method
            // returns.
            dbase.Dispose();
            EbDb.UIProgressBarSet(100);
            // This second toggle closes the progress bar opened before the beams. An exception
            // thrown earlier skips it.
            EbDb.UIProgressBarOnOff();
        }
       
    }
}
