/*
 * Edits an overlay layout on a PictureBox, with text parts resized by font size, image parts that
 * snap among three sizes, and freely sized images. Each part is an SP_ index from 1 to 11 into
 * parallel arrays of rectangle, visibility, setting, font size and zoom, and 0 means no part.
 * Hovering hit-tests the visible parts and records the part and corner under the cursor. A left
 * press snapshots its corners into imageStart/imageEnd, and drags move the part or call a resize
 * helper, which rewrites those fields within the margins paddXHold and paddYHold.
 * resizeDispPartsFirst and resizeDispParts map stored coordinates to screen ones, and
 * getPartsRectangle maps them back.
 */
namespace GPSLoggerVideoLink3.Common
{
  using System;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using GPSLoggerVideoLink3.Properties;

  /// <summary>レイアウト編集用コントロール</summary>
  internal class GPSPartsLayout : PictureBox
  {

    /// <summary>CourseDiagram</summary>
    private Image courseDiagram = Resources.courseDiagram;

    /// <summary>SpeedMeter</summary>
    private Image[] speedMeter = new[]
    {
      null,
      Resources.speedMeter1_1,
      Resources.speedMeter1_2,
      Resources.speedMeter1_3
    };

    /// <summary>gSensor</summary>
    private Image[] gSensor = new[]
    {
      null,
      Resources.gSensor1_1,
      Resources.gSensor1_2,
      Resources.gSensor1_3
    };

    /// <summary>lapTime</summary>
    private Image[] lapTime = new[]
    {
      null,
      Resources.lapPanel1,
      Resources.lapPanel2,
      Resources.lapPanel3
    };

    /// <summary>Distance</summary>
    private Image[] distance = new[]
    {
      null,
      Resources.distance1,
      Resources.distance2,
      Resources.distance3,
    };

    /// <summary>Image</summary>
    private Image subCamera = Resources.subCamera;

    /// <summary>Graph</summary>
    private Image graph = Resources.GraphicChart;

    /// <summary>Image</summary>
    private Image titleImage;

    /// <summary>OperationStatus</summary>
    private int opeStatus;

    /// <summary>MouseDownフラグ</summary>
    private bool isMouseDown;

    /// <summary>選択領域の種類</summary>
    private int selectedAreakind;

    /// <summary>対象Point</summary>
    private PointF imagePoint;

    /// <summary>開始位置(MouseDown時)</summary>
    private float imageStartX;

    /// <summary>開始位置(MouseDown時)</summary>
    private float imageStartY;

    /// <summary>終了位置(MouseDown時)</summary>
    private float imageEndX;

    /// <summary>終了位置(MouseDown時)</summary>
    private float imageEndY;

    /// <summary>開始位置(MouseDown,Move時比較用)</summary>
    private float startPointX;

    /// <summary>開始位置(MouseDown,Move時比較用)</summary>
    private float startPointY;

    /// <summary>選択されたパーツの種類</summary>
    private int selectedPartsKind;

    /// <summary>開始点の保持</summary>
    private float startPointHoldX;

    /// <summary>開始点の保持</summary>
    private float startPointHoldY;

    /// <summary>各部品の位置保持配列</summary>
    private RectangleF[] partsPosInfoArr = new RectangleF[SP_COUNT];

    /// <summary>各部品の表示状態</summary>
    private bool[] partsDispFlgArr = new bool[SP_COUNT];

    /// <summary>各部品の表示方法(INを読み込んでいるようでINに無い項目は0)</summary>
    private int[] partsDispSettingArr = new int[SP_COUNT];

    /// <summary>文字列の表示部品のフォントサイズ</summary>
    private float[] partsFontSizeArr = new float[SP_COUNT];

    /// <summary>イメージ表示部品の表示する画像のインデックス</summary>
    private int[] partsZoomArr = new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

    /// <summary>変化率保持</summary>
    private double rateHold = 1;

    /// <summary>変化時padding</summary>
    private double paddXHold;

    /// <summary>変化時padding</summary>
    private double paddYHold;

    /// <summary>VideoCanvasSize</summary>
    private float subCameraOrgSizeX;

    /// <summary>VideoCanvasSize</summary>
    private float subCameraOrgSizeY;

    /// <summary>備考蘭文字列</summary>
    public string[] dispTitle;

    /// <summary>タイトルイメージの倍率固定フラグ</summary>
    private bool isFixedTitleImage;

    /// <summary>選択エリアタイプ</summary>
    private const int ST_INIT = 0;

    /// <summary>選択エリアタイプ</summary>
    private const int ST_SELECT_AREA = 1;

    /// <summary>範囲判定タイプ(初期設定のまま)</summary>
    private const int SA_INIT = 0;

    /// <summary>範囲判定タイプ(左上)</summary>
    private const int SA_UPPER_LEFT = 1;

    /// <summary>範囲判定タイプ(左下)</summary>
    private const int SA_LOWER_LEFT = 2;

    /// <summary>範囲判定タイプ(右上)</summary>
    private const int SA_UPPER_RIGHT = 3;

    /// <summary>範囲判定タイプ(右下)</summary>
    private const int SA_LOWER_RIGHT = 4;

    /// <summary>範囲判定タイプ(範囲内)</summary>
    private const int SA_IN_RANGE = 5;

    /// <summary>部品数</summary>
    public const int SP_COUNT = 12;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_INIT = 0;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_TITLE = 1;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_COURSEDIAGRAM = 2;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_SPEEDMETER = 3;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_GSENSOR = 4;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_LAPTIME = 5;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_SUBCAMERA = 6;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_CORNERSPEED = 7;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_SECTORTIME = 8;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_IMAGE = 9;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_DISTANCE = 10;

    /// <summary>移動可能な部品一覧</summary>
    public const int SP_GRAPH = 11;

    /// <summary>速度計ズーム対応(CURRENT)</summary>
    public const int SZ_ZOOM_CURRENT = 0;

    /// <summary>速度計ズーム対応(Per -03%)</summary>
    public const int SZ_ZOOM_1 = 1;

    /// <summary>速度計ズーム対応(Per -15%)</summary>
    public const int SZ_ZOOM_2 = 2;

    /// <summary>速度計ズーム対応(Per -30%)</summary>
    public const int SZ_ZOOM_3 = 3;

    /// <summary>TitleのMinSize指定</summary>
    private const int MIN_SIZE_TITLE = 10;

    /// <summary>CourseDiagramのMinSize指定</summary>
    private const int MIN_SIZE_COURSEDIAGRAM = 10;

    /// <summary>SubCameraのMinSize指定</summary>
    private const int MIN_SIZE_SUBCAMERA = 10;

    /// <summary>CornerSpeedのMinSize指定</summary>
    private const int MIN_SIZE_CORNERSPEED = 10;

    /// <summary>ST_TITLE</summary>
    public static readonly string[] ST_TITLE = new[] { Resources.GPS_EditLayout_TitleString1,
                                                                                  Resources.GPS_EditLayout_TitleString2,
                                                                                  Resources.GPS_EditLayout_TitleString3,
                                                                                  Resources.GPS_EditLayout_TitleString4,
                                                                                  Resources.GPS_EditLayout_TitleString5 };

    /// <summary>ST_CORNERSPEED</summary>
    public static readonly string[] ST_CORNERSPEED = new[] { "Top Speed:   999km/h", 
                                                                                   "Bottom Speed:999km/h " };

    /// <summary>ST_SECTORTIME</summary>
    public static readonly string[] ST_SECTORTIME = new[] { "            Gap    +99:99.999", 
                                                                                  "Best Lap Sector 999 99:99.999" };

    /// <summary>ST_DISTANCE</summary>
    public static readonly string[] ST_DISTANCE = new[] { "TRIP: 9999 m" };

    /// <summary>速度計用イメージのセッター</summary>
    /// <value>入力イメージ</value>
    public Image[] speedMeterImage
    {
      // Copies four references into the existing speedMeter array instead of replacing it. Index
      // 0, the image being drawn, is overwritten too, so value needs at least four elements, and
      // getImageSet goes on returning the same array.
      set
      {
        this.speedMeter[0] = value[0];
        this.speedMeter[1] = value[1];
        this.speedMeter[2] = value[2];
        this.speedMeter[3] = value[3];
      }
    }

    /// <summary>Gセンサー用イメージのセッター</summary>
    /// <value>入力イメージ</value>
    public Image[] gSensorImage
    {
      // Same as speedMeterImage: fills indexes 0 to 3 of the existing gSensor array, so value must
      // hold at least four images.
      set
      {
        this.gSensor[0] = value[0];
        this.gSensor[1] = value[1];
        this.gSensor[2] = value[2];
        this.gSensor[3] = value[3];
      }
    }

    /// <summary>サブカメラのイメージ</summary>
    /// <value>入力イメージ</value>
    public Image subCameraImage
    {
      get { return this.subCamera; }
      // A null value is ignored and the previous sub camera image stays.
      set { if (value != null) { this.subCamera = value; } }
    }

    /// <summary>
    /// マウスダウンのハンドル
    /// </summary>
    /// <param name="e">EventArgs</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      RectangleF recInf = new RectangleF();
      recInf.Location = e.Location;

      // Only a left press while idle starts an operation. opeStatus returns to ST_INIT only in
      // OnMouseUp, so another press during a drag is ignored.
      if ((e.Button == MouseButtons.Left) && (this.opeStatus == ST_INIT))
      {
        this.isMouseDown = true;
        this.opeStatus = ST_SELECT_AREA; // 選択状態に移行
        // selectedAreakind was set by the hover hit test in OnMouseMove through clickPointArea,
        // and the five values listed are every nonzero kind. A press over empty space still enters
        // ST_SELECT_AREA, but with SA_INIT the drag does nothing.
        if ((this.selectedAreakind == SA_UPPER_LEFT)
            || (this.selectedAreakind == SA_LOWER_LEFT)
            || (this.selectedAreakind == SA_UPPER_RIGHT)
            || (this.selectedAreakind == SA_LOWER_RIGHT)
            || (this.selectedAreakind == SA_IN_RANGE))
        {
          // startPoint is the last mouse position and advances on each drag step. startPointHold
          // keeps the press position.
          this.startPointX = e.Location.X;
          this.startPointY = e.Location.Y;
          this.startPointHoldX = e.Location.X;
          this.startPointHoldY = e.Location.Y;
          // selectedPartsKind also comes from the hover hit test. imageStart is the part's
          // top-left corner, and the resize helpers use these corners as fixed anchors.
          this.imagePoint = this.partsPosInfoArr[this.selectedPartsKind].Location;
          this.imageStartX = this.partsPosInfoArr[this.selectedPartsKind].Location.X;
          this.imageStartY = this.partsPosInfoArr[this.selectedPartsKind].Location.Y;
          // imageEnd is the bottom-right corner, taken as location plus size. Corner drags keep
          // the corner opposite the dragged one at this position.
          this.imageEndX = this.partsPosInfoArr[this.selectedPartsKind].Location.X + this.partsPosInfoArr[this.selectedPartsKind].Width;
          this.imageEndY = this.partsPosInfoArr[this.selectedPartsKind].Location.Y + this.partsPosInfoArr[this.selectedPartsKind].Height;
        }
      }
    }

    /// <summary>対象領域表示処理</summary>
    /// <param name="g">Graphics</param>
    /// <param name="rect">対象領域</param>
    /// <param name="dispImg">対象領域に表示する画像</param>
    /// <param name="isTransparent">透明色を使うかどうか</param>
    public void drawImagePointArea(Graphics g, RectangleF rect, Image dispImg, bool isTransparent)
    {
      // Transparent parts get a dash-dot-dot frame by default. The sub camera passes
      // DashStyle.Solid through the other overload.
      this.drawImagePointArea(g, rect, dispImg, isTransparent, DashStyle.DashDotDot);
    }

    /// <summary>対象領域表示処理</summary>
    /// <param name="g">Graphics</param>
    /// <param name="rect">対象領域</param>
    /// <param name="dispImg">対象領域に表示する画像</param>
    /// <param name="isTransparent">透明色を使うかどうか</param>
    /// <param name="style">点線の指定</param>
    public void drawImagePointArea(Graphics g, RectangleF rect, Image dispImg, bool isTransparent, System.Drawing.Drawing2D.DashStyle style)
    {
      // A part with no image is skipped. Index 0 of each leveled array starts as null, so those
      // parts draw nothing until setImgInfo, a level drag or a setter fills it.
      if (dispImg == null)
      {
        return;
      }

      // MakeTransparent changes the bitmap itself, so its white pixels stay transparent for every
      // later draw of that Image, and dispImg must be a Bitmap for the cast. The white frame lies
      // one pixel outside rect, so it does not cover the image. Opaque parts get no frame.
      if (isTransparent == true)
      {
        ((Bitmap)dispImg).MakeTransparent(Color.White);

        // 対象領域(点線を表示)
        Pen pen = new Pen(Color.White);
        pen.DashStyle = style;
        g.DrawRectangle(pen, rect.Location.X - 1, rect.Location.Y - 1, rect.Width + 1, rect.Height + 1);
        pen.Dispose();
      }

      // 画像描画
      g.DrawImage(dispImg, rect.Location.X, rect.Location.Y, rect.Width, rect.Height);
    }

    /// <summary>テキスト描画</summary>
    /// <param name="g">Graphics</param>
    /// <param name="partskind">部品種別</param>
    private void drawStringPointArea(Graphics g, int partskind)
    {
      // ローカル変数 
      String[] getDispArray = null;

      // Picks the lines for a string kind. Other kinds leave getDispArray null, and
      // repaintParts(Graphics) calls this only for the four string kinds. For SP_TITLE the lines
      // come from dispTitle, so setInformationString must have filled it before the title is
      // drawn.
      switch (partskind)
      {
        case SP_TITLE: getDispArray = this.dispTitle; break;
        case SP_CORNERSPEED: getDispArray = ST_CORNERSPEED; break;
        case SP_SECTORTIME: getDispArray = ST_SECTORTIME; break;
        case SP_DISTANCE: getDispArray = ST_DISTANCE; break;
        default: break;
      }

      // Finds the line with the most characters, and the strict comparison keeps the first of
      // equally long lines. Example: in ST_CORNERSPEED the second entry has 21 characters against
      // 20, so getIdx becomes 1.
      int maxSize = 0;
      int getIdx = 0;

      for (int i = 0; i < getDispArray.Length; i++)
      {
        if (getDispArray[i].Length > maxSize)
        {
          getIdx = i;
          maxSize = getDispArray[i].Length;
        }
      }

      // 表示文字列サイズ変更分
      float fontSize = this.partsFontSizeArr[partskind];
      // The Font constructor rejects a size of zero or less, so drawing uses at least 1 point. The
      // stored value itself is not changed.
      if (fontSize <= 0)
      {
        fontSize = 1;
      }

      Font stringFont = new Font(GPSCommon.getFontName(), fontSize, FontStyle.Bold);

      // 文字列を描画する際の色やスタイルを設定します
      System.Drawing.StringFormat strFormat = new StringFormat();

      // Line spacing comes from the first line's height, measured with the control width as the
      // wrap limit. Line i is drawn strSize.Height * i below the part's top.
      SizeF strSize = g.MeasureString(getDispArray[0], stringFont, Width, strFormat);

      for (int i = 0; i < getDispArray.Length; i++)
      {
        g.DrawString(
              getDispArray[i],
              stringFont,
              Brushes.Yellow,
              partsPosInfoArr[partskind].X,
              partsPosInfoArr[partskind].Y + strSize.Height * i);
      }

      strSize = g.MeasureString(getDispArray[getIdx], stringFont, Width, strFormat);

      // 文字列を描画する範囲を長方形で指定します
      g.DrawRectangle(
            System.Drawing.Pens.Red,
            partsPosInfoArr[partskind].X,
            partsPosInfoArr[partskind].Y,
            strSize.Width,
            strSize.Height * getDispArray.Length);

      // 文字列の範囲を設定
      partsPosInfoArr[partskind] = new RectangleF(partsPosInfoArr[partskind].X, partsPosInfoArr[partskind].Y, strSize.Width, strSize.Height * getDispArray.Length);

      // フォントを破棄
      stringFont.Dispose();
      strFormat.Dispose();
    }

    /// <summary>範囲を登録する(部品の場所登録)</summary>
    /// <param name="dispPartsType">対象部品種別</param>
    /// <param name="getRectInf">対象範囲</param>
    /// <param name="dispSetting">表示設定(数値)</param>
    /// <param name="dispFlg">表示設定</param>
    public void setRectInfo(int dispPartsType, RectangleF getRectInf, int dispSetting, bool dispFlg)
    {
      // Overwrites the whole rectangle, including width and height. There is no bounds check, so
      // dispPartsType must be 0 to SP_COUNT - 1.
      this.partsDispSettingArr[dispPartsType] = dispSetting;
      this.partsPosInfoArr[dispPartsType] = getRectInf;
      this.partsDispFlgArr[dispPartsType] = dispFlg;
    }

    /// <summary>イメージを登録する(部品の場所登録)</summary>
    /// <param name="dispPartsType">対象部品種別</param>
    /// <param name="getRectInf">対象範囲</param>
    /// <param name="dispSetting">表示設定(数値)</param>
    /// <param name="dispFlg">表示設定</param>
    /// <param name="fix">固定フラグ</param>
    /// <param name="getImage">イメージ</param>
    public void setRectInfo(int dispPartsType, RectangleF getRectInf, int dispSetting, bool dispFlg, bool fix, Image getImage)
    {
      // Whatever dispPartsType is, fix and getImage go to the single title image fields
      // isFixedTitleImage and titleImage.
      this.partsDispSettingArr[dispPartsType] = dispSetting;
      this.partsDispFlgArr[dispPartsType] = dispFlg;
      RectangleF fake = default(RectangleF);
      // RectangleF equality compares all four values, so only a rectangle of exactly (0,0,0,0)
      // leaves the stored position and size in place.
      if (!fake.Equals(getRectInf))
      {
        this.partsPosInfoArr[dispPartsType] = getRectInf;
      }

      this.isFixedTitleImage = fix;
      this.titleImage = getImage;
    }

    /// <summary>テキストを登録する(部品の場所登録)</summary>
    /// <param name="dispPartsType">対象部品種別</param>
    /// <param name="getPosInf">対象の場所</param>
    /// <param name="dispSetting">表示設定(数値)</param>
    /// <param name="dispFlg">表示設定</param>
    public void setInformationString(int dispPartsType, PointF getPosInf, int dispSetting, bool dispFlg, float fontSize, string[] dispStr)
    {
      // Only X and Y are set. Width and height stay as they were until drawStringPointArea
      // measures the text. The font size is stored as given, and resizeDispPartsFirst later
      // multiplies it by rate.
      this.partsDispSettingArr[dispPartsType] = dispSetting;
      this.partsPosInfoArr[dispPartsType].X = getPosInf.X;
      this.partsPosInfoArr[dispPartsType].Y = getPosInf.Y;
      this.partsDispFlgArr[dispPartsType] = dispFlg;
      this.partsFontSizeArr[dispPartsType] = fontSize;

      // Only the title takes caller-supplied lines. The other string parts draw the fixed sample
      // arrays, so dispStr is ignored for them.
      if (dispPartsType == SP_TITLE)
      {
        this.dispTitle = dispStr;
      }
    }

    /// <summary>テキストを登録する(部品の場所登録)</summary>
    /// <param name="dispPartsType">対象部品種別</param>
    /// <param name="dispStr">表示文字列</param>
    public void setInformationString(int dispPartsType, string[] dispStr)
    {
      // Replaces the title lines without touching position or font, and any other kind is ignored.
      // The box is remeasured at the next draw.
      if (dispPartsType == SP_TITLE)
      {
        this.dispTitle = dispStr;
      }
    }

    /// <summary>表示パーツのズーム情報を登録(速度計のみ)</summary>
    /// <param name="dispPartsType">対象部品種別</param>
    /// <param name="zoom">ズーム(SZ_ZOOM_CURRENT以上 3以下)</param>
    public void setZoomInfo(int dispPartsType, int zoom)
    {
      // SZ_ZOOM_CURRENT (0) is stored as level 1, so 0 becomes 1 and 3 stays 3. Values outside 0
      // to 3 are stored unchanged.
      int setZoom = zoom;

      if (setZoom == SZ_ZOOM_CURRENT)
      {
        setZoom = SZ_ZOOM_1;
      }

      this.partsZoomArr[dispPartsType] = setZoom;
    }

    /// <summary>イメージ表示パーツのイメージサイズを設定(速度計のみ)</summary>
    /// <param name="dispPartsType">対象部品種別</param>
    /// <param name="zoom">ズーム(SZ_ZOOM_CURRENT以上 3以下)</param>
    public void setImgInfo(int dispPartsType, int zoom)
    {
      // Only the three leveled kinds have an image set, and other kinds return at once.
      // getImageSet returns the field array itself, so writing index 0 changes what
      // repaintParts(Graphics) draws.
      Image[] getImage = this.getImageSet(dispPartsType);
      if (getImage == null)
      {
        return;
      }

      // Levels 1 to 3 select that image, and anything else, SZ_ZOOM_CURRENT included, falls back
      // to level 1. partsZoomArr is not touched here, because setZoomInfo stores the level
      // separately.
      if (zoom >= SZ_ZOOM_1 && zoom <= SZ_ZOOM_3)
      {
        getImage[0] = getImage[zoom];
        return;
      }

      getImage[0] = getImage[SZ_ZOOM_1];
    }

    /// <summary>
    /// マウス移動のハンドル
    /// </summary>
    /// <param name="e">EvnetArgs</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      float getX = 0.0F;
      float getY = 0.0F;
      float moveX = 0.0F;
      float moveY = 0.0F;

      // While a button is held, the event drives the current operation. Otherwise it is a hover
      // hit test that prepares selectedPartsKind and selectedAreakind for the next press.
      if (this.isMouseDown == true)
      {
        // A drag with a button other than left only redraws. isMouseDown stays set until
        // OnMouseUp.
        if (e.Button != MouseButtons.Left)
        {
          this.Refresh();
          return;
        }

        // Control size in pixels. With paddXHold and paddYHold it bounds the usable area from
        // (paddX, paddY) to (width - paddX, height - paddY).
        int getHeight = this.Size.Height;
        int getWidth = this.Size.Width;

        if (this.opeStatus == ST_SELECT_AREA)
        {
          // The case is the handle picked at hover time. Each corner case clamps the mouse to the
          // margins that corner can reach, computes a step moveX/moveY and passes it to
          // repaintParts, whose helpers keep the opposite corner fixed.
          switch (this.selectedAreakind)
          {
            case SA_INIT:
              break;
            case SA_UPPER_LEFT:
              getX = e.Location.X;
              getY = e.Location.Y;
              // The upper-left corner can only reach the left and top margins, so only those are
              // clamped here.
              if (getX < paddXHold)
              {
                getX = (float)paddXHold;
              }

              if (getY < paddYHold)
              {
                getY = (float)paddYHold;
              }

              // For pure image parts the step is the movement since the last event, because
              // startPoint advances just below. Example: previous X 200 and clamped X 190 give
              // moveX -10.
              moveX = getX - this.startPointX;
              moveY = getY - this.startPointY;
              // Writing the clamped mouse into imageStart is provisional. The resize helper
              // recomputes imageStart from imageEnd and the new size, or restores it.
              this.imageStartX = getX;
              this.imageStartY = getY;
              this.startPointX = getX;
              this.startPointY = getY;

              // Text and leveled parts instead get the offset from the dragged corner of the
              // current rectangle to the raw mouse. getRectStrPart uses only its size and sign for
              // a one-point font step, and getRectImageLevel ignores it and snaps from the mouse
              // position.
              if (!this.isPureImageParts(this.selectedPartsKind))
              {
                moveX = e.Location.X - this.partsPosInfoArr[this.selectedPartsKind].Location.X;
                moveY = e.Location.Y - this.partsPosInfoArr[this.selectedPartsKind].Location.Y;
              }

              this.repaintParts(moveX, moveY, e);
              break;
            case SA_LOWER_LEFT:
              getX = e.Location.X;
              getY = e.Location.Y;
              if (getX < paddXHold)
              {
                getX = (float)paddXHold;
              }

              // The lower-left corner clamps against the left margin and against the bottom margin
              // at height - paddYHold.
              if (getY > getHeight - paddYHold)
              {
                getY = getHeight - (float)paddYHold;
              }

              moveX = getX - this.startPointX;
              moveY = getY - this.startPointY;
              // imageStartX follows the horizontal step while imageEndX, the right edge, stays the
              // anchor. The helpers then recompute the left edge from imageEndX.
              this.imageStartX = this.imageStartX + moveX;
              this.startPointX = getX;
              this.startPointY = getY;

              if (!this.isPureImageParts(this.selectedPartsKind))
              {
                moveX = e.Location.X - this.partsPosInfoArr[this.selectedPartsKind].Location.X;
                // The vertical offset is measured to the bottom edge, because that edge carries
                // the dragged corner.
                moveY = e.Location.Y
                  - (this.partsPosInfoArr[this.selectedPartsKind].Location.Y + this.partsPosInfoArr[this.selectedPartsKind].Height);
              }

              this.repaintParts(moveX, moveY, e);
              break;
            case SA_UPPER_RIGHT:
              getX = e.Location.X;
              getY = e.Location.Y;
              // The upper-right corner clamps against the right margin at width - paddXHold and
              // against the top margin.
              if (getX > getWidth - paddXHold)
              {
                getX = getWidth - (float)paddXHold;
              }

              if (getY < paddYHold)
              {
                getY = (float)paddYHold;
              }

              moveX = getX - this.startPointX;
              moveY = getY - this.startPointY;
              // The top edge follows the step. The left edge imageStartX and the bottom edge
              // imageEndY stay the anchors for the helpers.
              this.imageStartY = this.imageStartY + moveY;
              this.startPointX = getX;
              this.startPointY = getY;

              if (!this.isPureImageParts(this.selectedPartsKind))
              {
                moveX = e.Location.X -
                  (this.partsPosInfoArr[this.selectedPartsKind].Location.X
                  + this.partsPosInfoArr[this.selectedPartsKind].Width);
                moveY = e.Location.Y - this.partsPosInfoArr[this.selectedPartsKind].Location.Y;
              }

              this.repaintParts(moveX, moveY, e);
              break;
            case SA_LOWER_RIGHT:
              // 位置情報を更新
              getX = e.Location.X;
              getY = e.Location.Y;
              // No clamping is done here. The lower-right corner moves away from the top-left
              // anchor, and each helper checks the right and bottom margins itself, clamping or
              // reverting the size.
              moveX = getX - this.startPointX;
              moveY = getY - this.startPointY;
              this.startPointX = getX;
              this.startPointY = getY;

              if (!this.isPureImageParts(this.selectedPartsKind))
              {
                moveX = e.Location.X -
                  (this.partsPosInfoArr[this.selectedPartsKind].Location.X
                  + this.partsPosInfoArr[this.selectedPartsKind].Size.Width);
                moveY = e.Location.Y -
                  (this.partsPosInfoArr[this.selectedPartsKind].Location.Y
                  + this.partsPosInfoArr[this.selectedPartsKind].Height);
              }

              this.repaintParts(moveX, moveY, e);
              break;
            case SA_IN_RANGE:

              // 位置情報を更新
              getX = e.Location.X;
              getY = e.Location.Y;
              // Moves the whole part by the step since the last event, without resizing. Example:
              // top-left (100, 50) with the mouse going from (300, 200) to (310, 195) gives (110,
              // 45). An X below paddXHold is raised to paddXHold.
              moveX = getX - this.startPointX;
              moveY = getY - this.startPointY;
              this.imageStartX = this.imageStartX + moveX;
              if (this.imageStartX < paddXHold)
              {
                this.imageStartX = (float)paddXHold;
              }

              this.imageStartY = this.imageStartY + moveY;
              if (this.imageStartY < paddYHold)
              {
                this.imageStartY = (float)paddYHold;
              }

              this.startPointX = getX;
              this.startPointY = getY;

              // The end corner moves by the same step and is used only to test the right and
              // bottom margins. If it crosses one, the start is set so the far edge lies on that
              // margin. Example: width 800, padding 40 and part width 200 give start X 560.
              this.imageEndX = this.imageEndX + moveX;
              this.imageEndY = this.imageEndY + moveY;

              if (this.imageEndX > getWidth - paddXHold)
              {
                this.imageStartX = getWidth - this.partsPosInfoArr[this.selectedPartsKind].Width - (float)paddXHold;
              }

              if (this.imageEndY > getHeight - paddYHold)
              {
                this.imageStartY = getHeight - this.partsPosInfoArr[this.selectedPartsKind].Height - (float)paddYHold;
              }

              // This branch writes the rectangle directly and does not go through repaintParts,
              // and the Refresh at the end redraws it. imageEnd is then recomputed from the stored
              // rectangle so it matches the clamped position.
              this.partsPosInfoArr[this.selectedPartsKind] =
                new RectangleF(this.imageStartX, this.imageStartY, this.partsPosInfoArr[this.selectedPartsKind].Width, this.partsPosInfoArr[this.selectedPartsKind].Height);

              this.imageEndX =
                this.partsPosInfoArr[this.selectedPartsKind].Location.X + this.partsPosInfoArr[this.selectedPartsKind].Width;
              this.imageEndY =
                this.partsPosInfoArr[this.selectedPartsKind].Location.Y + this.partsPosInfoArr[this.selectedPartsKind].Height;
              break;
            default:
              break;
          }
        }
      }
      else
      {
        // Parts are tested from index 1 upward and the first visible hit wins, so where parts
        // overlap the lowest index is chosen. clickPointArea also sets the cursor and
        // selectedAreakind.
        for (int i = 1; i < SP_COUNT; i++)
        {
          if (this.partsDispFlgArr[i] && clickPointArea(this.partsPosInfoArr[i], e.Location) != SA_INIT)
          {
            // Returning here skips the Refresh below, so hovering over a part changes only the
            // selection.
            selectedPartsKind = i;
            return;
          }
        }

        // With nothing under the cursor the handle is reset, so a following press starts no drag.
        // selectedPartsKind keeps its last value, but OnMouseDown ignores it while the area is
        // SA_INIT.
        this.Cursor = Cursors.Default;
        this.selectedAreakind = 0;
      }

      // 無効領域を更新
      this.Refresh();
    }

    /// <summary>イメージ自身のサイズで表示OKのパーツかどうか</summary>
    /// <param name="partkind">チェック対象</param>
    /// <returns>TRUEの場合は影響を受けないパーツ,FALSEは影響を受けるパーツ</returns>
    private bool isPureImageParts(int partkind)
    {
      // These four kinds take their size from the dragged rectangle through getRectImage or
      // getRectImageFree. Text parts get their size from the font, and leveled parts from their
      // image level.
      switch (partkind)
      {
        case SP_COURSEDIAGRAM:
        case SP_SUBCAMERA:
        case SP_IMAGE:
        case SP_GRAPH:
          return true;
      }

      return false;
    }

    /// <summary>パーツ変更時のリペイント</summary>
    /// <param name="moveX">移動Xサイズ</param>
    /// <param name="moveY">移動Yサイズ</param>
    /// <param name="e">e</param>
    private void repaintParts(float moveX, float moveY, MouseEventArgs e)
    {
      Graphics g = this.CreateGraphics();
      // Null for every kind except the three leveled ones, and only the leveled branch reads it.
      Image[] getImage = this.getImageSet(this.selectedPartsKind);

      // Dispatches by part group. Each helper reads and rewrites imageStart/imageEnd, so after
      // each branch imageEnd is recomputed from the stored rectangle, keeping the anchor correct
      // for the next step.
      switch (this.selectedPartsKind)
      {
        case SP_TITLE:
        case SP_CORNERSPEED:
        case SP_SECTORTIME:
        case SP_DISTANCE:
          // getRectStrPart changes the font size and returns the new top-left. Width and height
          // are not set here.
          PointF getPoint = this.getRectStrPart(this.selectedPartsKind, moveX, moveY);
          this.partsPosInfoArr[this.selectedPartsKind].X = getPoint.X;
          this.partsPosInfoArr[this.selectedPartsKind].Y = getPoint.Y;
          // imageEnd is read after Refresh because a text part's width and height are rewritten by
          // drawStringPointArea when the text is drawn at the new font size.
          this.Refresh();
          this.imageEndX = this.partsPosInfoArr[this.selectedPartsKind].Location.X
            + this.partsPosInfoArr[this.selectedPartsKind].Width;
          this.imageEndY = this.partsPosInfoArr[this.selectedPartsKind].Location.Y
            + this.partsPosInfoArr[this.selectedPartsKind].Height;
          break;
        case SP_SPEEDMETER:
        case SP_GSENSOR:
        case SP_LAPTIME:
          // getImage[0] is passed as the image shown before this step, so getRectImageLevel can
          // restore it if the new level would cross a margin.
          this.partsPosInfoArr[this.selectedPartsKind] =
            this.getRectImageLevel(
                  this.partsPosInfoArr[this.selectedPartsKind],
                  getImage[0],
                  e.Location);
          this.imageEndX = this.partsPosInfoArr[this.selectedPartsKind].Location.X
            + this.partsPosInfoArr[this.selectedPartsKind].Width;
          this.imageEndY = this.partsPosInfoArr[this.selectedPartsKind].Location.Y
            + this.partsPosInfoArr[this.selectedPartsKind].Height;
          break;

        case SP_COURSEDIAGRAM:
        case SP_SUBCAMERA:
        case SP_IMAGE:
        case SP_GRAPH:

          // A title image with a fixed scale ignores corner drags. It can still be moved, because
          // SA_IN_RANGE does not come through here.
          if (this.selectedPartsKind == SP_IMAGE && this.isFixedTitleImage)
          {
            g.Dispose();
            return;
          }

          // The graph resizes width and height independently, and the other three keep their
          // aspect ratio. All four use a minimum of MIN_SIZE_COURSEDIAGRAM, 10 pixels.
          if (this.selectedPartsKind == SP_GRAPH)
          {
            this.partsPosInfoArr[this.selectedPartsKind] =
             this.getRectImageFree(
                  moveX,
                  moveY,
                  this.partsPosInfoArr[this.selectedPartsKind],
                  this.courseDiagram,
                  e.Location,
                  MIN_SIZE_COURSEDIAGRAM);
          }
          else
          {
            this.partsPosInfoArr[this.selectedPartsKind] =
             this.getRectImage(
                  moveX,
                  moveY,
                  this.partsPosInfoArr[this.selectedPartsKind],
                  this.courseDiagram,
                  e.Location,
                  MIN_SIZE_COURSEDIAGRAM);
          }

          this.imageEndX = this.partsPosInfoArr[this.selectedPartsKind].Location.X
            + this.partsPosInfoArr[this.selectedPartsKind].Width;
          this.imageEndY = this.partsPosInfoArr[this.selectedPartsKind].Location.Y
            + this.partsPosInfoArr[this.selectedPartsKind].Height;
          break;

        default:
          break;
      }

      g.Dispose();
    }

    /// <summary>パーツからイメージを取得</summary>
    /// <param name="partskind">パーツ種別</param>
    /// <returns>該当のイメージ</returns>
    private Image getPartsImage(int partskind)
    {
      Image pimage = null;
      // Returns the image currently shown for a kind, which for leveled parts is index 0 of the
      // set. String kinds, SP_DISTANCE included, give null.
      switch (partskind)
      {
        case SP_COURSEDIAGRAM: pimage = this.courseDiagram; break;
        case SP_GSENSOR: pimage = this.gSensor[0]; break;
        case SP_IMAGE: pimage = this.titleImage; break;
        case SP_LAPTIME: pimage = this.lapTime[0]; break;
        case SP_SPEEDMETER: pimage = this.speedMeter[0]; break;
        case SP_SUBCAMERA: pimage = this.subCamera; break;
        case SP_GRAPH: pimage = this.graph; break;
        default:
          break;
      }

      return pimage;
    }

    /// <summary>
    /// マウスアップのハンドル
    /// </summary>
    /// <param name="e">EventArgs</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      // Ends any drag and clears the selected part, then hit-tests the part under the cursor
      // again, so a press without a move drags that part.
      this.isMouseDown = false;
      this.opeStatus = ST_INIT;
      this.selectedPartsKind = SP_INIT;
      this.OnMouseMove(e);
    }

    /// <summary>矩形の枠内でクリックされていたら、実行処理をします</summary>
    /// <param name="po">クリック位置</param>
    /// <param name="rec">対象のレクト</param>
    /// <returns>判定結果　(0：範囲外、1：部品範囲内、その他：矩形の角の範囲内)</returns>
    public int clickPointArea(RectangleF rec, Point po)
    {
      // RectangleF.Contains includes the left and top edges but not the right and bottom ones, so
      // a corner handle is hit only from inside the rectangle, within 5 pixels of the corner on
      // both axes.
      if (rec.Contains(po))
      {
        // クリック位置を指定
        float getPointX = po.X;
        float getPointY = po.Y;

        // 左上Rec範囲
        float nwX = rec.Location.X;
        float nwY = rec.Location.Y;

        // 左下位置格納変数
        float swX = rec.Location.X;
        float swY = rec.Location.Y + rec.Height;
        // 右上位置格納変数
        float neX = rec.Location.X + rec.Width;
        float neY = rec.Location.Y;
        // 右下位置格納変数
        float seX = rec.Location.X + rec.Width;
        float seY = rec.Location.Y + rec.Height;

        // 左上範囲
        if ((Math.Abs(getPointX - nwX) <= 5) && (Math.Abs(getPointY - nwY) <= 5))
        {
          // Corners are tested upper-left, lower-left, upper-right, lower-right, so on a part 10
          // pixels or less across more than one can match and the earlier one wins.
          this.Cursor = Cursors.SizeNWSE;
          this.selectedAreakind = SA_UPPER_LEFT;
          // A corner hit returns the area kind plus 20, so 21 to 24, and a body hit returns 1.
          // Callers in this file test only for nonzero, and selectedAreakind carries the actual
          // handle.
          return SA_UPPER_LEFT + 20;
        }

        // 左下範囲
        if ((Math.Abs(getPointX - swX) <= 5) && (Math.Abs(getPointY - swY) <= 5))
        {
          // Example: for rectangle (100, 100, 50, 40), the point (103, 137) is within 5 of (100,
          // 140), so it returns 22.
          this.Cursor = Cursors.SizeNESW;
          this.selectedAreakind = SA_LOWER_LEFT;
          return SA_LOWER_LEFT + 20;
        }
        // 右上範囲
        if ((Math.Abs(getPointX - neX) <= 5) && (Math.Abs(getPointY - neY) <= 5))
        {
          this.Cursor = Cursors.SizeNESW;
          this.selectedAreakind = SA_UPPER_RIGHT;
          return SA_UPPER_RIGHT + 20;
        }

        // 右下範囲
        if ((Math.Abs(getPointX - seX) <= 5) && (Math.Abs(getPointY - seY) <= 5))
        {
          this.Cursor = Cursors.SizeNWSE;
          this.selectedAreakind = SA_LOWER_RIGHT;
          return SA_LOWER_RIGHT + 20;
        }

        // A point inside the part but away from the corners selects a move of the whole part.
        this.Cursor = Cursors.SizeAll;
        this.selectedAreakind = SA_IN_RANGE;
        return SP_INIT + 1;
      }

      // A point outside leaves the cursor and selectedAreakind untouched, and OnMouseMove resets
      // them when no part matches.
      return SP_INIT;
    }

    /// <summary>文字列部品の大きさを算出</summary>
    /// <param name="partskind">部品種別</param>
    /// <param name="moveX">移動X(絶対値)</param>
    /// <param name="moveY">移動Y(絶対値)</param>
    /// <returns>開始位置</returns>
    private PointF getRectStrPart(int partskind, float moveX, float moveY)
    {
      // Resizes a text part by one point of font size per call and returns its new top-left. The
      // dominant axis of the step decides which sign makes the text larger, and the corner
      // opposite the dragged one stays fixed, read from imageEnd or imageStart.
      float getImageStartX = 0.0F;
      float getImageStartY = 0.0F;
      float thisHeight = this.Size.Height;
      float thisWidth = this.Size.Width;
      // Saved so that a font size that pushes the box past a margin can be undone.
      float fontSizeHold = this.partsFontSizeArr[partskind];
      float getFrom = 0.0F;

      // 変更量
      getFrom = Math.Abs(moveX);
      // This local holds |moveY| for the axis comparison and is unrelated to the imageStartY
      // field.
      getImageStartY = Math.Abs(moveY);

      // 表示しているパーツから、表示リストを作成
      RectangleF holdRect = this.partsPosInfoArr[partskind];
      String[] dispRectInf = null;

      // 表示パーツ情報格納
      switch (partskind)
      {
        case SP_TITLE:

          dispRectInf = this.dispTitle;
          break;
        case SP_CORNERSPEED:

          dispRectInf = ST_CORNERSPEED;
          break;
        case SP_SECTORTIME:

          dispRectInf = ST_SECTORTIME;
          break;
        case SP_DISTANCE:

          dispRectInf = ST_DISTANCE;
          break;
        default:

          // Non-text kinds return (0, 0) and change nothing. repaintParts calls this only for the
          // four text kinds.
          return new PointF();
      }

      SizeF strSize;

      // X軸、Y軸どちらの移動量が多いか
      if (getFrom > getImageStartY)
      {
        switch (this.selectedAreakind)
        {
          // 左上、左下の変更(文字のフォントを小さくする)の場合
          case SA_UPPER_LEFT:

            // 大きくする処理
            if (moveX > 0)
            {
              // Upper-left, horizontal: a mouse right of the left edge (moveX > 0) shrinks the
              // font by one point, never below 1, and a mouse left of it grows the font by one.
              // Example: 12 pt with the mouse 4 pixels inside the box becomes 11 pt.
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }
            else
            {
              this.partsFontSizeArr[partskind] += 1;
            }

            // The bottom-right imageEnd is the anchor. The new top-left is that corner minus the
            // measured width and minus the line height times the line count. Example: end (400,
            // 300) and two lines of 150 by 20 give start (250, 260).
            strSize = this.getStrSize(partskind, dispRectInf);
            this.imageStartX = this.imageEndX - strSize.Width;
            this.imageStartY = this.imageEndY - strSize.Height * dispRectInf.Length;

            // If the enlarged box would cross the left or top margin, the position and font size
            // go back to their values before this step.
            if (this.imageStartX < paddXHold ||
                 this.imageStartY < paddYHold)
            {
              this.imageStartX = holdRect.X;
              this.imageStartY = holdRect.Y;
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;
          case SA_LOWER_LEFT:

            if (moveX > 0)
            {
              // Lower-left, horizontal: the same rule as upper-left applies, so moving right
              // shrinks the font and moving left grows it.
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }
            else
            {
              this.partsFontSizeArr[partskind] += 1;
            }

            strSize = this.getStrSize(partskind, dispRectInf);
            // The top-right is the anchor. The left edge comes from imageEndX, the bottom from the
            // old top plus the new height, and imageStartY is left as it was.
            this.imageStartX = this.imageEndX - strSize.Width;
            this.imageEndY = holdRect.Y + strSize.Height * dispRectInf.Length;

            // Crossing the left or bottom margin restores the left edge, the bottom edge and the
            // font size.
            if (this.imageStartX < paddXHold ||
                 this.imageEndY > thisHeight - paddYHold)
            {
              this.imageStartX = holdRect.X;
              this.imageEndY = holdRect.Y + holdRect.Height;
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;

          // 右上、右下の変更(文字のフォントを大きくする)の場合
          case SA_UPPER_RIGHT:

            // 大きくする処理
            if (moveX > 0)
            {
              // For the right-hand corners the sign is reversed: moving right grows the font, and
              // moving left shrinks it to no less than 1.
              this.partsFontSizeArr[partskind] += 1;
            }
            else
            {
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }

            strSize = getStrSize(partskind, dispRectInf);

            // The bottom-left is the anchor. The right edge is the old left plus the new width,
            // and the top is imageEndY minus the new height.
            this.imageEndX = holdRect.X + strSize.Width;
            this.imageStartY = this.imageEndY - strSize.Height * dispRectInf.Length;

            // Crossing the right or top margin restores the right edge, the top and the font size.
            if (this.imageEndX > thisWidth - paddXHold ||
                 this.imageStartY < paddYHold)
            {
              this.imageEndX = holdRect.X + holdRect.Width;
              this.imageStartY = holdRect.Y;
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;
          case SA_LOWER_RIGHT:

            if (moveX > 0)
            {
              this.partsFontSizeArr[partskind] += 1;
            }
            else
            {
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }

            // The top-left stays put, so no position change is needed. If the box would cross the
            // right or bottom margin, only the font size is restored, as in the vertical branch.
            strSize = this.getStrSize(partskind, dispRectInf);
            if (imageStartY + strSize.Height * dispRectInf.Length > thisHeight - paddYHold ||
                 imageStartX + strSize.Width > thisWidth - paddXHold)
            {
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }
            break;
          default:
            break;
        }
      }
      else
      {
        switch (this.selectedAreakind)
        {
          // 左上、左下の変更(文字のフォントを小さくする)の場合
          case SA_UPPER_LEFT:

            // 大きくする処理
            if (moveY > 0)
            {
              // Upper-left, vertical: a mouse below the top edge (moveY > 0) shrinks the font and
              // one above it grows the font, with the same bottom-right anchor as the horizontal
              // case.
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }
            else
            {
              this.partsFontSizeArr[partskind] += 1;
            }

            strSize = this.getStrSize(partskind, dispRectInf);
            this.imageStartX = this.imageEndX - strSize.Width;
            this.imageStartY = this.imageEndY - strSize.Height * dispRectInf.Length;

            if (this.imageStartX < paddXHold || this.imageStartY < paddYHold)
            {
              this.imageStartX = holdRect.X;
              this.imageStartY = holdRect.Y;
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;
          case SA_LOWER_LEFT:

            // 大きくする処理
            if (moveY > 0)
            {
              // Lower-left, vertical: moving down grows the font and moving up shrinks it.
              this.partsFontSizeArr[partskind] += 1;
            }
            else
            {
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }

            strSize = this.getStrSize(partskind, dispRectInf);
            this.imageStartX = this.imageEndX - strSize.Width;
            this.imageEndY = holdRect.Y + strSize.Height * dispRectInf.Length;

            if (this.imageStartX < paddXHold || this.imageEndY > thisHeight - paddYHold)
            {
              this.imageStartX = holdRect.X;
              this.imageEndY = holdRect.Y + holdRect.Height;
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;

          // 右上、右下の変更(文字のフォントを大きくする)の場合
          case SA_UPPER_RIGHT:

            if (moveY > 0)
            {
              // Upper-right, vertical: moving down shrinks the font and moving up grows it.
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }
            else
            {
              this.partsFontSizeArr[partskind] += 1;
            }

            strSize = getStrSize(partskind, dispRectInf);
            this.imageEndX = holdRect.X + strSize.Width;
            this.imageStartY = this.imageEndY - strSize.Height * dispRectInf.Length;

            if (this.imageEndX > thisWidth - paddXHold || this.imageStartY < paddYHold)
            {
              this.imageEndX = holdRect.X + holdRect.Width;
              this.imageStartY = holdRect.Y;
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;
          case SA_LOWER_RIGHT:

            // 大きくする処理
            if (moveY > 0)
            {
              // Lower-right, vertical: moving down grows the font and moving up shrinks it. The
              // top-left stays, and only the font is reset when a margin would be crossed.
              this.partsFontSizeArr[partskind] += 1;
            }
            else
            {
              this.partsFontSizeArr[partskind] -= 1;
              if (this.partsFontSizeArr[partskind] < 1)
              {
                this.partsFontSizeArr[partskind] = 1;
              }
            }

            strSize = this.getStrSize(partskind, dispRectInf);

            if (imageStartY + strSize.Height * dispRectInf.Length > thisHeight - paddYHold ||
                 imageStartX + strSize.Width > thisWidth - paddXHold)
            {
              this.partsFontSizeArr[partskind] = fontSizeHold;
            }

            break;
          default:
            break;
        }
      }

      // For the lower-right corner imageStart was not changed, so the part keeps its place. For
      // the other corners it holds the new or restored top-left.
      return new PointF(this.imageStartX, this.imageStartY);
    }

    /// <summary>表示文字列のサイズを(選択フォントで)取得</summary>
    /// <param name="partskind">パーツ種別</param>
    /// <param name="dispstrarr">チェック対象文字列</param>
    /// <returns> 文字列のサイズ</returns>
    private SizeF getStrSize(int partskind, string[] dispstrarr)
    {
      // Uses the stored font size as it is, so that size must be above zero here, and
      // getRectStrPart keeps it at 1 or more when stepping down. Returns the size of the longest
      // line by character count, wrapped at the control width and one line high. Callers multiply
      // the height by the line count.
      Font stringFont = new Font(GPSCommon.getFontName(), this.partsFontSizeArr[partskind], FontStyle.Bold);

      // 文字列を描画する際の色やスタイルを設定します
      System.Drawing.StringFormat strFormat = new StringFormat();
      // A Graphics is created from the control for measuring and disposed before the method
      // returns.
      Graphics g = this.CreateGraphics();

      int maxSize = 0;
      int getIdx = 0;

      for (int i = 0; i < dispstrarr.Length; i++)
      {
        if (dispstrarr[i].Length > maxSize)
        {
          getIdx = i;
          maxSize = dispstrarr[i].Length;
        }
      }

      SizeF strSize = g.MeasureString(dispstrarr[getIdx], stringFont, Width, strFormat);

      // リソースを破棄
      g.Dispose();
      stringFont.Dispose();
      strFormat.Dispose();

      return strSize;
    }

    /// <summary>矩形のサイズを変更処理</summary>
    /// <param name="moveX">移動X</param>
    /// <param name="moveY">移動Y</param>
    /// <param name="rectImg">対象の矩形</param>
    /// <param name="dispImg">変更後の確認用イメージ</param>
    /// <param name="pos">現在点(Mousepos)</param>
    /// <param name="minSize">最小サイズ</param>
    /// <returns>作成範囲情報</returns>
    private RectangleF getRectImage(float moveX, float moveY, RectangleF rectImg, Image dispImg, Point pos, int minSize)
    {
      // Resizes an image part while keeping its width-to-height ratio. The larger of |moveX| and
      // |moveY| drives the resize. The new length on that axis, clamped to the margin, gives a
      // scale factor for the other axis, and the corner opposite the dragged one stays fixed.
      float getWidth = 0.0F;
      float getHeight = 0.0F;
      float getResizeX = 0.0F;
      float getResizeY = 0.0F;
      float thisHeight = this.Size.Height;
      float thisWidth = this.Size.Width;

      // 変更量
      float getFrom = Math.Abs(moveX);
      // getHeight holds only |moveY| for the comparison. The resulting height is kept in
      // getResizeY.
      getHeight = Math.Abs(moveY);

      // X軸、Y軸どちらの移動量が多いか
      if (getFrom > getHeight)
      {
        switch (this.selectedAreakind)
        {
          case SA_UPPER_LEFT:
            // Example: rectangle (100, 100, 200, 100) with end (300, 200) and moveX -20 gives
            // width 220, start X 80, factor 1.1, height 110 and start Y 90.
            getWidth = rectImg.Width - moveX;
            this.imageStartX = this.imageEndX - getWidth;
            // If the left edge would cross the margin, it is pinned there and the width shrinks to
            // fit, so the scale factor comes from the clamped width.
            if (this.imageStartX < paddXHold)
            {
              this.imageStartX = (float)paddXHold;
              getWidth = this.imageEndX - (float)paddXHold;
            }

            getResizeX = getWidth / rectImg.Width;
            getResizeY = rectImg.Height * getResizeX;
            this.imageStartY = this.imageEndY - getResizeY;
            // If the derived height then crosses the top margin, the step is dropped and the
            // original rectangle is kept.
            if (this.imageStartY < paddYHold)
            {
              this.imageStartX = rectImg.Location.X;
              this.imageStartY = rectImg.Location.Y;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          case SA_LOWER_LEFT:
            // Lower-left keeps the top-right fixed. The width comes from moveX as for upper-left,
            // and the height extends down from imageStartY.
            getWidth = rectImg.Width - moveX;
            this.imageStartX = this.imageEndX - getWidth;
            if (this.imageStartX < paddXHold)
            {
              this.imageStartX = (float)paddXHold;
              getWidth = this.imageEndX - (float)paddXHold;
            }

            getResizeX = getWidth / rectImg.Width;
            getResizeY = rectImg.Height * getResizeX;
            this.imageEndY = this.imageStartY + getResizeY;

            if (this.imageEndY > thisHeight - paddYHold)
            {
              this.imageStartX = rectImg.Location.X;
              this.imageEndY = rectImg.Location.Y + rectImg.Height;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          case SA_UPPER_RIGHT:
            // Upper-right: moving right widens the part, with the right edge clamped at width -
            // paddXHold. The top follows from the scale factor with imageEndY fixed.
            getWidth = rectImg.Width + moveX;
            this.imageEndX = this.imageStartX + getWidth;
            if (this.imageEndX > thisWidth - paddXHold)
            {
              this.imageEndX = thisWidth - (float)paddXHold;
              getWidth = this.imageEndX - this.imageStartX;
            }

            getResizeX = getWidth / rectImg.Width;
            getResizeY = rectImg.Height * getResizeX;
            this.imageStartY = this.imageEndY - getResizeY;

            if (this.imageStartY < paddYHold)
            {
              this.imageEndX = rectImg.Location.X + rectImg.Width;
              this.imageStartY = rectImg.Location.Y;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          case SA_LOWER_RIGHT:

            // Lower-right keeps the top-left fixed, so both new edges are imageStart plus the new
            // size.
            getWidth = rectImg.Width + moveX;
            this.imageEndX = this.imageStartX + getWidth;
            if (this.imageEndX > thisWidth - paddXHold)
            {
              this.imageEndX = thisWidth - (float)paddXHold;
              getWidth = this.imageEndX - this.imageStartX;
            }

            getResizeX = getWidth / rectImg.Width;
            getResizeY = rectImg.Height * getResizeX;
            this.imageEndY = this.imageStartY + getResizeY;

            if (this.imageEndY > thisHeight - paddYHold)
            {
              this.imageEndX = rectImg.Location.X + rectImg.Width;
              this.imageEndY = rectImg.Location.Y + rectImg.Height;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          default:
            break;
        }
      }
      else
      {
        switch (selectedAreakind)
        {
          case SA_UPPER_LEFT:
            // Vertical driving axis: the new height comes from moveY and sets the scale. Example:
            // height 100 with moveY 10 gives 90 and factor 0.9, so a part 200 wide becomes 180
            // wide.
            getResizeY = rectImg.Height - moveY;
            this.imageStartY = this.imageEndY - getResizeY;
            if (this.imageStartY < paddYHold)
            {
              this.imageStartY = (float)paddYHold;
              getResizeY = this.imageEndY - (float)paddYHold;
            }

            getResizeX = getResizeY / rectImg.Height;
            getWidth = rectImg.Width * getResizeX;

            this.imageStartX = this.imageEndX - getWidth;
            if (this.imageStartX < paddXHold)
            {
              this.imageStartX = rectImg.Location.X;
              this.imageStartY = rectImg.Location.Y;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          case SA_LOWER_LEFT:
            // Lower-left, vertical: the height grows downward with moveY, clamped at the bottom
            // margin, and the left edge then follows from imageEndX.
            getResizeY = rectImg.Height + moveY;
            this.imageEndY = this.imageStartY + getResizeY;

            if (this.imageEndY > thisHeight - paddYHold)
            {
              this.imageEndY = thisHeight - (float)paddYHold;
              getResizeY = this.imageEndY - this.imageStartY;
            }

            getResizeX = getResizeY / rectImg.Height;
            getWidth = rectImg.Width * getResizeX;

            this.imageStartX = this.imageEndX - getWidth;

            if (this.imageStartX < paddXHold)
            {
              this.imageStartX = rectImg.Location.X;
              this.imageEndY = rectImg.Location.Y + rectImg.Height;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          case SA_UPPER_RIGHT:
            // Upper-right, vertical: the top moves with moveY, clamped at the top margin, and the
            // right edge follows from imageStartX plus the scaled width.
            getResizeY = rectImg.Height - moveY;
            this.imageStartY = this.imageEndY - getResizeY;
            if (this.imageStartY < paddYHold)
            {
              this.imageStartY = (float)paddYHold;
              getResizeY = this.imageEndY - this.imageStartY;
            }

            getResizeX = getResizeY / rectImg.Height;
            getWidth = rectImg.Width * getResizeX;
            this.imageEndX = this.imageStartX + getWidth;

            if (this.imageEndX > thisWidth - paddXHold)
            {
              this.imageEndX = rectImg.Location.X + rectImg.Height;
              this.imageStartY = rectImg.Location.Y;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          case SA_LOWER_RIGHT:
            // Lower-right, vertical: the bottom moves with moveY, clamped at the bottom margin,
            // and the right edge follows from the scaled width.
            getResizeY = rectImg.Height + moveY;
            this.imageEndY = this.imageStartY + getResizeY;

            if (this.imageEndY > thisHeight - paddYHold)
            {
              this.imageEndY = thisHeight - (float)paddYHold;
              getResizeY = this.imageEndY - this.imageStartY;
            }

            getResizeX = getResizeY / rectImg.Height;
            getWidth = rectImg.Width * getResizeX;
            this.imageEndX = this.imageStartX + getWidth;

            if (this.imageEndX > thisWidth - paddXHold)
            {
              this.imageEndX = rectImg.Location.X + rectImg.Height;
              this.imageEndY = rectImg.Location.Y + rectImg.Width;
              getWidth = rectImg.Width;
              getResizeY = rectImg.Height;
            }

            break;
          default:
            break;
        }
      }

      // Final guard: a width under minSize, which is 10 from repaintParts, restores the original
      // rectangle and its end corner. Only the width is tested, because the height follows from
      // the ratio.
      if (getWidth < minSize)
      {
        this.imageStartX = rectImg.Location.X;
        this.imageStartY = rectImg.Location.Y;
        this.imageEndX = this.imageStartX + rectImg.Size.Width;
        this.imageEndY = this.imageStartY + rectImg.Size.Height;
        getWidth = rectImg.Size.Width;
        getResizeY = rectImg.Size.Height;
      }

      // imageStart is the top-left in every case, so the result is built from it and the new width
      // and height.
      return new RectangleF(this.imageStartX, this.imageStartY, getWidth, getResizeY);
    }

    /// <summary>矩形のサイズを変更処理(縦横比無視版)</summary>
    /// <param name="moveX">移動X</param>
    /// <param name="moveY">移動Y</param>
    /// <param name="rectImg">対象の矩形</param>
    /// <param name="dispImg">変更後の確認用イメージ</param>
    /// <param name="pos">現在点(Mousepos)</param>
    /// <param name="minSize">最小サイズ</param>
    /// <returns>作成範囲情報</returns>
    private RectangleF getRectImageFree(float moveX, float moveY, RectangleF rectImg, Image dispImg, Point pos, int minSize)
    {
      // Uses the same corner anchors as getRectImage, but width and height follow moveX and moveY
      // separately, each clamped at its margin, so the aspect ratio can change. Example:
      // lower-right on a 300 by 150 rectangle with a step of (+10, -5) gives 310 by 145.
      float getWidth = 0.0F;
      float getHeight = 0.0F;
      float thisHeight = this.Size.Height;
      float thisWidth = this.Size.Width;

      switch (selectedAreakind)
      {
        case SA_UPPER_LEFT:

          getWidth = rectImg.Width - moveX;
          this.imageStartX = this.imageEndX - getWidth;
          if (this.imageStartX < paddXHold)
          {
            this.imageStartX = (float)paddXHold;
            getWidth = this.imageEndX - (float)paddXHold;
          }

          getHeight = rectImg.Height - moveY;
          this.imageStartY = this.imageEndY - getHeight;
          if (this.imageStartY < paddYHold)
          {
            this.imageStartY = (float)paddYHold;
            getHeight = this.imageEndY - (float)paddYHold;
          }

          break;
        case SA_LOWER_LEFT:

          getWidth = rectImg.Width - moveX;
          this.imageStartX = this.imageEndX - getWidth;
          if (this.imageStartX < paddXHold)
          {
            this.imageStartX = (float)paddXHold;
            getWidth = this.imageEndX - (float)paddXHold;
          }

          getHeight = rectImg.Height + moveY;
          this.imageEndY = this.imageStartY + getHeight;

          if (this.imageEndY > thisHeight - paddYHold)
          {
            this.imageEndY = thisHeight - (float)paddYHold;
            getHeight = this.imageEndY - this.imageStartY;
          }

          break;
        case SA_UPPER_RIGHT:

          getWidth = rectImg.Width + moveX;
          this.imageEndX = this.imageStartX + getWidth;

          if (this.imageEndX > thisWidth - paddXHold)
          {
            this.imageEndX = thisWidth - (float)paddXHold;
            getWidth = this.imageEndX - this.imageStartX;
          }

          getHeight = rectImg.Height - moveY;
          this.imageStartY = this.imageEndY - getHeight;

          if (this.imageStartY < paddYHold)
          {
            this.imageStartY = (float)paddYHold;
            getHeight = this.imageEndY - this.imageStartY;
          }

          break;
        case SA_LOWER_RIGHT:

          getWidth = rectImg.Width + moveX;
          this.imageEndX = this.imageStartX + getWidth;

          if (this.imageEndX > thisWidth - paddXHold)
          {
            this.imageEndX = thisWidth - (float)paddXHold;
            getWidth = this.imageEndX - this.imageStartX;
          }

          getHeight = rectImg.Height + moveY;
          this.imageEndY = this.imageStartY + getHeight;

          if (this.imageEndY > thisHeight - paddYHold)
          {
            this.imageEndY = thisHeight - (float)paddYHold;
            getHeight = this.imageEndY - this.imageStartY;
          }

          break;
        default:
          break;
      }

      // Either side below minSize restores the original rectangle and its end corner.
      if ((getWidth < minSize) || (getHeight < minSize))
      {
        this.imageStartX = rectImg.Location.X;
        this.imageStartY = rectImg.Location.Y;
        this.imageEndX = this.imageStartX + rectImg.Size.Width;
        this.imageEndY = this.imageStartY + rectImg.Size.Height;
        getWidth = rectImg.Size.Width;
        getHeight = rectImg.Size.Height;
      }

      return new RectangleF(this.imageStartX, this.imageStartY, getWidth, getHeight);
    }

    /// <summary>速度計のイメージセットを取得</summary>
    /// <param name="partskind">部品種別</param>
    /// <returns>対象のイメージがあれば返し、無ければnull</returns>
    private Image[] getImageSet(int partskind)
    {
      // Returns the field array itself, not a copy. Index 0 is the image shown now and 1 to 3 are
      // the levels. Other kinds give null.
      Image[] getImage = null;

      switch (partskind)
      {
        case SP_SPEEDMETER: getImage = this.speedMeter; break;
        case SP_GSENSOR: getImage = this.gSensor; break;
        case SP_LAPTIME: getImage = this.lapTime; break;
        default: break;
      }

      return getImage;
    }

    /// <summary>部品イメージの変更(速度計のLevel変更)の範囲計算処理</summary>
    /// <param name="rectImg">対象部品の領域</param>
    /// <param name="dispImg">対象部品の確認用イメージ</param>
    /// <param name="pos">変更後のポイント地点</param>
    /// <returns>作成範囲情報</returns>
    private RectangleF getRectImageLevel(RectangleF rectImg, Image dispImg, PointF pos)
    {
      // Snaps a leveled part to one of its three images instead of scaling it freely. For the
      // dragged corner it finds two thresholds per axis, each halfway between the edges level 1
      // and 2, or 2 and 3, would have with the opposite corner fixed and sizes scaled by rateHold.
      // A mouse past the outer threshold picks level 3, past the inner one level 2, and otherwise
      // level 1.
      float getWidth = 0.0F;
      float getHeight = 0.0F;
      float thisHeight = this.Size.Height;
      float thisWidth = this.Size.Width;
      double checkX1 = 0;
      double checkX2 = 0;
      double checkY1 = 0;
      double checkY2 = 0;
      int holdZoom = 0;

      // getImage is non-null because repaintParts calls this only for the three leveled kinds.
      Image[] getImage = getImageSet(this.selectedPartsKind);

      switch (selectedAreakind)
      {
        case SA_UPPER_LEFT:
          // Example with rateHold 1, level widths 100, 120 and 150, and imageEndX 400: checkX1 =
          // 400 - 100 - 10 = 290, midway between the left edges 300 and 280, and checkX2 = 400 -
          // 120 - 15 = 265, midway between 280 and 250.
          checkX1 = imageEndX - getImage[1].Width * rateHold - ((double)getImage[2].Size.Width - (double)getImage[1].Size.Width) / 2 * rateHold;
          checkX2 = imageEndX - getImage[2].Width * rateHold - ((double)getImage[3].Size.Width - (double)getImage[2].Size.Width) / 2 * rateHold;
          checkY1 = imageEndY - getImage[1].Height * rateHold - ((double)getImage[2].Size.Height - (double)getImage[1].Size.Height) / 2 * rateHold;
          checkY2 = imageEndY - getImage[2].Height * rateHold - ((double)getImage[3].Size.Height - (double)getImage[2].Size.Height) / 2 * rateHold;
          // The current level is saved so that a rejected step can restore it.
          holdZoom = this.partsZoomArr[this.selectedPartsKind];
          // This test passes whenever pos.X is below checkX2 + 5, which leaves 5 pixels of slack,
          // and both axes must pass. In the example, a mouse at X 268 with Y past its own
          // threshold picks level 3, width 150.
          if (pos.X < checkX2 + 5 || pos.X < checkX2 - 5)
          {
            if (pos.Y < checkY2 + 5 || pos.Y < checkY2 - 5)
            {
              getWidth = getImage[3].Width * (float)rateHold;
              getHeight = getImage[3].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_3;
              // Index 0 now refers to the chosen level, which changes what repaintParts(Graphics)
              // draws.
              getImage[0] = getImage[3];
              break;
            }
          }

          if (pos.X < checkX1 + 5 || pos.X < checkX1 - 5)
          {
            if (pos.Y < checkY1 + 5 || pos.Y < checkY1 - 5)
            {
              getWidth = getImage[2].Width * (float)rateHold;
              getHeight = getImage[2].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_2;
              getImage[0] = getImage[2];
              break;
            }
          }

          // Neither threshold was reached, so level 1, the smallest image, is used.
          getWidth = getImage[1].Width * (float)rateHold;
          getHeight = getImage[1].Height * (float)rateHold;
          this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_1;
          getImage[0] = getImage[1];
          break;
        case SA_LOWER_LEFT:

          // Lower-left: the X thresholds are measured leftward from the right edge as for
          // upper-left, and the Y thresholds downward from the top edge, so the Y tests use
          // greater-than.
          checkX1 = imageEndX - getImage[1].Width * rateHold - ((double)getImage[2].Size.Width - (double)getImage[1].Size.Width) / 2 * rateHold;
          checkX2 = imageEndX - getImage[2].Width * rateHold - ((double)getImage[3].Size.Width - (double)getImage[2].Size.Width) / 2 * rateHold;
          checkY1 = imageStartY + getImage[1].Height * rateHold + ((double)getImage[2].Size.Height - (double)getImage[1].Size.Height) / 2 * rateHold;
          checkY2 = imageStartY + getImage[2].Height * rateHold + ((double)getImage[3].Size.Height - (double)getImage[2].Size.Height) / 2 * rateHold;
          holdZoom = this.partsZoomArr[this.selectedPartsKind];
          if (pos.X < checkX2 + 5 || pos.X < checkX2 - 5)
          {
            if (pos.Y > checkY2 + 5 || pos.Y > checkY2 - 5)
            {
              getWidth = getImage[3].Width * (float)rateHold;
              getHeight = getImage[3].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_3;
              getImage[0] = getImage[3];
              break;
            }
          }

          if (pos.X < checkX1 + 5 || pos.X < checkX1 - 5)
          {
            if (pos.Y > checkY1 + 5 || pos.Y > checkY1 - 5)
            {
              getWidth = getImage[2].Width * (float)rateHold;
              getHeight = getImage[2].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_2;
              getImage[0] = getImage[2];
              break;
            }
          }

          getWidth = getImage[1].Width * (float)rateHold;
          getHeight = getImage[1].Height * (float)rateHold;
          this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_1;
          getImage[0] = getImage[1];

          break;

        case SA_UPPER_RIGHT:
          // Upper-right: the X thresholds lie to the right of the left edge and are passed by
          // moving right. The Y thresholds work as for upper-left.
          checkX1 = imageStartX + getImage[1].Width * rateHold + ((double)getImage[2].Size.Width - (double)getImage[1].Size.Width) / 2 * rateHold;
          checkX2 = imageStartX + getImage[2].Width * rateHold + ((double)getImage[3].Size.Width - (double)getImage[2].Size.Width) / 2 * rateHold;
          checkY1 = imageEndY - getImage[1].Height * rateHold - ((double)getImage[2].Size.Height - (double)getImage[1].Size.Height) / 2 * rateHold;
          checkY2 = imageEndY - getImage[2].Height * rateHold - ((double)getImage[3].Size.Height - (double)getImage[2].Size.Height) / 2 * rateHold;
          holdZoom = this.partsZoomArr[this.selectedPartsKind];

          if (pos.X > checkX2 + 5 || pos.X > checkX2 - 5)
          {
            if (pos.Y < checkY2 + 5 || pos.Y < checkY2 - 5)
            {
              getWidth = getImage[3].Width * (float)rateHold;
              getHeight = getImage[3].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_3;
              getImage[0] = getImage[3];
              break;
            }
          }

          if (pos.X > checkX1 + 5 || pos.X > checkX1 - 5)
          {
            if (pos.Y < checkY1 + 5 || pos.Y < checkY1 - 5)
            {
              getWidth = getImage[2].Width * (float)rateHold;
              getHeight = getImage[2].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_2;
              getImage[0] = getImage[2];
              break;
            }
          }

          getWidth = getImage[1].Width * (float)rateHold;
          getHeight = getImage[1].Height * (float)rateHold;
          this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_1;
          getImage[0] = getImage[1];
          break;
        case SA_LOWER_RIGHT:
          // Lower-right: both thresholds are measured from the top-left, so moving right and down
          // picks larger levels.
          checkX1 = imageStartX + getImage[1].Width * rateHold + ((double)getImage[2].Size.Width - (double)getImage[1].Size.Width) / 2 * rateHold;
          checkX2 = imageStartX + getImage[2].Width * rateHold + ((double)getImage[3].Size.Width - (double)getImage[2].Size.Width) / 2 * rateHold;
          checkY1 = imageStartY + getImage[1].Height * rateHold + ((double)getImage[2].Size.Height - (double)getImage[1].Size.Height) / 2 * rateHold;
          checkY2 = imageStartY + getImage[2].Height * rateHold + ((double)getImage[3].Size.Height - (double)getImage[2].Size.Height) / 2 * rateHold;
          holdZoom = this.partsZoomArr[this.selectedPartsKind];

          if (pos.X > checkX2 + 5 || pos.X > checkX2 - 5)
          {
            if (pos.Y > checkY2 + 5 || pos.Y > checkY2 - 5)
            {
              getWidth = getImage[3].Width * (float)rateHold;
              getHeight = getImage[3].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_3;
              getImage[0] = getImage[3];
              break;
            }
          }

          if (pos.X > checkX1 + 5 || pos.X > checkX1 - 5)
          {
            if (pos.Y > checkY1 + 5 || pos.Y > checkY1 - 5)
            {
              getWidth = getImage[2].Width * (float)rateHold;
              getHeight = getImage[2].Height * (float)rateHold;
              this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_2;
              getImage[0] = getImage[2];
              break;
            }
          }

          getWidth = getImage[1].Width * (float)rateHold;
          getHeight = getImage[1].Height * (float)rateHold;
          this.partsZoomArr[this.selectedPartsKind] = SZ_ZOOM_1;
          getImage[0] = getImage[1];
          break;

        default:
          break;
      }

      // 選択された角に合わせて位置を再計算し、範囲外なら元に戻す
      switch (selectedAreakind)
      {
        case SA_UPPER_LEFT:
          // The opposite corner stays fixed. Example: end (400, 300) with a 150 by 100 image gives
          // a new top-left of (250, 200).
          this.imageStartX = this.imageEndX - getWidth;
          this.imageStartY = this.imageEndY - getHeight;

          if (this.imageStartX < paddXHold
             || this.imageStartY < paddYHold)
          {
            this.imageStartX = rectImg.Location.X;
            this.imageStartY = rectImg.Location.Y;
            getWidth = rectImg.Size.Width;
            getHeight = rectImg.Size.Height;
            this.partsZoomArr[this.selectedPartsKind] = holdZoom;
            // dispImg, the image shown before the call, goes back into index 0 along with the old
            // zoom and rectangle, so a rejected step changes nothing.
            getImage[0] = dispImg;
          }

          break;
        case SA_LOWER_LEFT:
          this.imageStartX = this.imageEndX - getWidth;
          this.imageEndY = this.imageStartY + getHeight;

          if (this.imageStartX < paddXHold
             || this.imageEndY > thisHeight - paddYHold)
          {
            this.imageStartX = rectImg.Location.X;
            this.imageEndY = rectImg.Location.Y + rectImg.Size.Height;
            getWidth = rectImg.Size.Width;
            getHeight = rectImg.Size.Height;
            this.partsZoomArr[this.selectedPartsKind] = holdZoom;
            getImage[0] = dispImg;
          }

          break;
        case SA_UPPER_RIGHT:
          this.imageEndX = this.imageStartX + getWidth;
          this.imageStartY = this.imageEndY - getHeight;

          if (this.imageEndX > thisWidth - paddXHold
             || this.imageStartY < paddYHold)
          {
            this.imageEndX = rectImg.Location.X + rectImg.Size.Width;
            this.imageStartY = rectImg.Location.Y;
            getWidth = rectImg.Size.Width;
            getHeight = rectImg.Size.Height;
            this.partsZoomArr[this.selectedPartsKind] = holdZoom;
            getImage[0] = dispImg;
          }

          break;
        case SA_LOWER_RIGHT:
          this.imageEndX = this.imageStartX + getWidth;
          this.imageEndY = this.imageStartY + getHeight;

          if (this.imageEndX > thisWidth - paddXHold
             || this.imageEndY > thisHeight - paddYHold)
          {
            this.imageEndX = rectImg.Location.X + rectImg.Size.Width;
            this.imageEndY = rectImg.Location.Y + rectImg.Size.Height;
            getWidth = rectImg.Size.Width;
            getHeight = rectImg.Size.Height;
            this.partsZoomArr[this.selectedPartsKind] = holdZoom;
            getImage[0] = dispImg;
          }

          break;
        default:
          break;
      }

      // サイズを返す
      return new RectangleF(this.imageStartX, this.imageStartY, getWidth, getHeight);
    }

    /// <summary>画面解像度変更時の各部振り分け処理(値チェック関係はすべて行わない)</summary>
    /// <param name="g">Graphics</param>
    /// <param name="paddX">新しい格納point格納変数</param>
    /// <param name="paddY">過去のpoint格納変数</param>
    /// <param name="rate">表示サイズ</param>
    /// <param name="realRate">表示サイズ(変更比率のみ)</param>
    public void resizeDispParts(Graphics g, double paddX, double paddY, double rate, double realRate)
    {
      // 各パーツの表示切替を反映する
      for (int i = 1; i < SP_COUNT; i++)
      {
        // Moves every part from the old layout to the new one. Each coordinate is taken relative
        // to the old margin, scaled by realRate and offset by the new margin. Example: X 110, old
        // margin 10, realRate 0.5 and new margin 20 give (110 - 10) * 0.5 + 20 = 70.
        switch (i)
        {
          case SP_TITLE:
          case SP_CORNERSPEED:
          case SP_SECTORTIME:
          case SP_DISTANCE:

            this.partsPosInfoArr[i].X = (this.partsPosInfoArr[i].Location.X - (float)this.paddXHold) * (float)realRate + (float)paddX;
            this.partsPosInfoArr[i].Y = (this.partsPosInfoArr[i].Location.Y - (float)this.paddYHold) * (float)realRate + (float)paddY;
            // Text parts scale through their font size, and their box is remeasured when they are
            // next drawn.
            this.partsFontSizeArr[i] = this.partsFontSizeArr[i] * (float)realRate;
            break;

          case SP_SPEEDMETER:
          case SP_GSENSOR:
          case SP_LAPTIME:

            this.imageStartX = (this.partsPosInfoArr[i].Location.X - (float)this.paddXHold) * (float)realRate + (float)paddX;
            this.imageStartY = (this.partsPosInfoArr[i].Location.Y - (float)this.paddYHold) * (float)realRate + (float)paddY;
            Image[] getImage = this.getImageSet(i);
            // Leveled parts take their size from the current level image times the absolute rate
            // rather than realRate, so the size is set anew instead of scaled from the previous
            // one.
            this.partsPosInfoArr[i].Width = getImage[0].Width * (float)rate;
            this.partsPosInfoArr[i].Height = getImage[0].Height * (float)rate;
            this.partsPosInfoArr[i] =
              new RectangleF(
                    this.imageStartX,
                    this.imageStartY,
                    this.partsPosInfoArr[i].Width,
                    this.partsPosInfoArr[i].Height);
            break;

          case SP_COURSEDIAGRAM:
          case SP_SUBCAMERA:
          case SP_IMAGE:
          case SP_GRAPH:

            this.imageStartX = (this.partsPosInfoArr[i].Location.X - (float)this.paddXHold) * (float)realRate + (float)paddX;
            this.imageStartY = (this.partsPosInfoArr[i].Location.Y - (float)this.paddYHold) * (float)realRate + (float)paddY;
            // Free images scale their previous width and height by realRate.
            this.partsPosInfoArr[i].Width = this.partsPosInfoArr[i].Width * (float)realRate;
            this.partsPosInfoArr[i].Height = this.partsPosInfoArr[i].Height * (float)realRate;
            this.partsPosInfoArr[i] =
              new RectangleF(
                    this.imageStartX,
                    this.imageStartY,
                    this.partsPosInfoArr[i].Width,
                    this.partsPosInfoArr[i].Height);
            break;

          default:
            break;
        }
      }

      this.Refresh();
      // The margins and rate are stored only after the loop, because the loop subtracts the old
      // paddXHold and paddYHold. getRectImageLevel sizes its levels with rateHold.
      this.paddXHold = paddX;
      this.paddYHold = paddY;
      this.rateHold = rate;
    }

    /// <summary>画面更新時の位置情報再設定処理</summary>
    /// <param name="g">Graphics</param>
    /// <param name="paddX">新しい格納point格納変数</param>
    /// <param name="paddY">現在(リサイズ前)の格納paint格納変数</param>
    /// <param name="rate">現在の表示割合</param>
    public void resizeDispPartsFirst(Graphics g, double paddX, double paddY, double rate)
    {
      // 各パーツの表示切替を反映する
      for (int i = 1; i < SP_COUNT; i++)
      {
        // Unlike resizeDispParts, this multiplies the stored values by rate and adds the margin,
        // so it expects unscaled coordinates with no margin, the form getPartsRectangle returns.
        // Calling it twice scales twice. Example: X 100, rate 0.5 and margin 20 give 70.
        switch (i)
        {
          case SP_TITLE:
          case SP_CORNERSPEED:
          case SP_SECTORTIME:
          case SP_DISTANCE:

            this.partsPosInfoArr[i].X = this.partsPosInfoArr[i].Location.X * (float)rate + (float)paddX;
            this.partsPosInfoArr[i].Y = this.partsPosInfoArr[i].Location.Y * (float)rate + (float)paddY;
            this.partsFontSizeArr[i] = this.partsFontSizeArr[i] * (float)rate;

            // Of the text parts, only the distance part also scales its stored width and height.
            // The others get theirs when they are next drawn.
            if (i == SP_DISTANCE)
            {
              this.partsPosInfoArr[i].Width = this.partsPosInfoArr[i].Width * (float)rate;
              this.partsPosInfoArr[i].Height = this.partsPosInfoArr[i].Height * (float)rate;
            }

            break;
          case SP_SPEEDMETER:
          case SP_GSENSOR:
          case SP_LAPTIME:

            Image[] getImage = this.getImageSet(i);

            this.imageStartX = this.partsPosInfoArr[i].Location.X * (float)rate + (float)paddX;
            this.imageStartY = this.partsPosInfoArr[i].Location.Y * (float)rate + (float)paddY;
            // Index 0 of the set must already hold an image, because its pixel size sets the
            // part's size.
            this.partsPosInfoArr[i].Width = getImage[0].Width * (float)rate;
            this.partsPosInfoArr[i].Height = getImage[0].Height * (float)rate;
            this.partsPosInfoArr[i] =
              new RectangleF(
                    this.imageStartX,
                    this.imageStartY,
                    this.partsPosInfoArr[i].Width,
                    this.partsPosInfoArr[i].Height);
            break;

          case SP_COURSEDIAGRAM:
          case SP_SUBCAMERA:
          case SP_IMAGE:
          case SP_GRAPH:

            this.imageStartX = this.partsPosInfoArr[i].Location.X * (float)rate + (float)paddX;
            this.imageStartY = this.partsPosInfoArr[i].Location.Y * (float)rate + (float)paddY;
            this.partsPosInfoArr[i].Width = this.partsPosInfoArr[i].Width * (float)rate;
            this.partsPosInfoArr[i].Height = this.partsPosInfoArr[i].Height * (float)rate;
            this.partsPosInfoArr[i] =
              new RectangleF(
                    this.imageStartX,
                    this.imageStartY,
                    this.partsPosInfoArr[i].Width,
                    this.partsPosInfoArr[i].Height);
            break;

          default:
            break;
        }
      }

      this.Refresh();
      this.paddXHold = paddX;
      this.paddYHold = paddY;
      this.rateHold = rate;
    }

    /// <summary>サブカメラの表示サイズ</summary>
    /// <param name="sizeX">サイズX</param>
    /// <param name="sizeY">サイズY</param>
    public void setVideo2Inf(float sizeX, float sizeY)
    {
      this.subCameraOrgSizeX = sizeX;
      this.subCameraOrgSizeY = sizeY;
    }

    /// <summary>サブカメラ、TitleImageの表示フラグ変更</summary>
    /// <param name="partsKind">変更対象の部品</param>
    /// <param name="setFlg">表示フラグ</param>
    public void setDispFlg(int partsKind, bool setFlg)
    {
      // There is no range check. Hidden parts are neither drawn by repaintParts(Graphics) nor
      // hit-tested while hovering.
      this.partsDispFlgArr[partsKind] = setFlg;
    }

    /// <summary>設定されたパラメータにしたがって、無効領域を再描画する</summary>
    /// <param name="g">Graphics</param>
    public void repaintParts(Graphics g)
    {
      // 各パーツの表示切替を反映する
      for (int i = 1; i < SP_COUNT; i++)
      {
        // Draws the visible parts in index order, so a later kind paints over an earlier one where
        // they overlap. Text parts also update their stored box while being drawn.
        if (this.partsDispFlgArr[i])
        {
          switch (i)
          {
            case SP_TITLE:
            case SP_CORNERSPEED:
            case SP_SECTORTIME:
            case SP_DISTANCE:

              this.drawStringPointArea(g, i);
              break;

            case SP_SPEEDMETER:
            case SP_GSENSOR:
            case SP_LAPTIME:

              Image[] getImage = this.getImageSet(i);
              // Leveled parts draw their index 0 image with white made transparent and a dashed
              // white frame.
              this.drawImagePointArea(g, this.partsPosInfoArr[i], getImage[0], true);
              break;
            case SP_COURSEDIAGRAM:
            case SP_IMAGE:
            case SP_GRAPH:

              // The course diagram, title image and graph are drawn opaque and without a frame.
              this.drawImagePointArea(g, this.partsPosInfoArr[i], this.getPartsImage(i), false);
              break;
            case SP_SUBCAMERA:

              // The sub camera is drawn transparent with a solid frame instead of a dashed one.
              this.drawImagePointArea(g, this.partsPosInfoArr[i], this.getPartsImage(i), true, DashStyle.Solid);
              break;

            default:
              break;
          }
        }
      }
    }

    /// <summary>タイトルパーツのイメージを取得</summary>
    /// <returns>タイトルのイメージ</returns>
    public Image getTitleImage()
    {
      return this.titleImage;
    }

    /// <summary>タイトルパーツのイメージ自体の倍率の固定をセットする</summary>
    /// <param name="fix">固定化フラグ</param>
    /// <param name="rate">固定化する場合、現在の倍率を送る</param>
    public void setImageFixed(bool fix, double rate)
    {
      // When fixing with a title image set, the part takes the image's pixel size times rate,
      // truncated to whole pixels. Example: a 320 by 240 image at rate 0.75 becomes 240 by 180.
      // Unfixing keeps the current size.
      this.isFixedTitleImage = fix;
      if (fix == true && this.titleImage != null)
      {
        this.partsPosInfoArr[SP_IMAGE].Width = (int)(this.titleImage.Width * rate);
        this.partsPosInfoArr[SP_IMAGE].Height = (int)(this.titleImage.Height * rate);
      }

      // If the left edge lies past the right margin, the part is moved so its right edge sits on
      // that margin. The test uses X alone, not X plus the width. Example: width 800, paddXHold
      // 40, X 780 and part width 240 give X 520.
      if ((float)(this.Width - paddXHold) - this.partsPosInfoArr[SP_IMAGE].X < 0)
      {
        this.partsPosInfoArr[SP_IMAGE].X = (float)(this.Width - paddXHold) - this.partsPosInfoArr[SP_IMAGE].Width;
      }

      // The same correction on the vertical axis, against the bottom margin at height - paddYHold.
      if ((float)(this.Height - paddYHold) - this.partsPosInfoArr[SP_IMAGE].Y < 0)
      {
        this.partsPosInfoArr[SP_IMAGE].Y = (float)(this.Height - paddYHold) - this.partsPosInfoArr[SP_IMAGE].Height;
      }

      this.Refresh();
    }

    /// <summary>無効領域(余白)のサイズを取得</summary>
    /// <returns>余白サイズ</returns>
    public RectangleF getPaddingSize()
    {
      // The two margins are returned as the size of a rectangle at the origin.
      return new RectangleF(new PointF(), new SizeF((float)paddXHold, (float)paddYHold));
    }

    /// <summary>表示パーツの保存を行う</summary>
    /// <param name="partskind">表示パーツ種別</param>
    /// <param name="rate">表示に対する実際サイズ</param>
    /// <param name="paddx">無効領域サイズ</param>
    /// <param name="paddy">無効領域サイズ</param>
    /// <returns>取り出した値</returns>
    public RectangleF getPartsRectangle(int partskind, float rate, float paddx, float paddy)
    {
      // Inverse of resizeDispPartsFirst: it removes the margin and divides by rate. Example: X 70,
      // paddx 20 and rate 0.5 give 100. A rate of 0 gives infinity or NaN, because this is float
      // division.
      return new RectangleF(
                      (this.partsPosInfoArr[partskind].Location.X - paddx) / rate,
                      (this.partsPosInfoArr[partskind].Location.Y - paddy) / rate,
                      this.partsPosInfoArr[partskind].Size.Width / rate,
                      this.partsPosInfoArr[partskind].Size.Height / rate);
    }

    /// <summary>表示パーツの表示フラグを取得</summary>
    /// <param name="partskind">部品種別</param>
    /// <returns>表示フラグ</returns>
    public bool getPartsDispFlag(int partskind)
    {
      return this.partsDispFlgArr[partskind];
    }

    /// <summary>表示パーツの表示方法を取得(INに無い項目は0)</summary>
    /// <param name="partskind">部品種別</param>
    /// <returns>表示方法</returns>
    public int getPartsDispSetting(int partskind)
    {
      return this.partsDispSettingArr[partskind];
    }

    /// <summary>表示パーツの文字列フォントサイズを返す</summary>
    /// <param name="partskind">部品種別</param>
    /// <param name="rate">表示に対する実際サイズ</param>
    /// <returns>文字サイズ</returns>
    public float getPartsFontSize(int partskind, float rate)
    {
      // Divides by rate as getPartsRectangle does, turning the screen font size back into the
      // stored one.
      return this.partsFontSizeArr[partskind] / rate;
    }

    /// <summary>表示パーツのズーム情報を返す(速度計のみ)</summary>
    /// <param name="partskind">部品種別</param>
    /// <returns>ズーム値</returns>
    public int getPartsZoom(int partskind)
    {
      // Every entry starts at 1. Values set through setZoomInfo or a level drag are 1 to 3 for
      // valid input.
      return this.partsZoomArr[partskind];
    }
  }
}
