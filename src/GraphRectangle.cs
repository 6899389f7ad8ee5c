/*
 * Gives a shape a bounding Rectangle and implements GraphBase behaviour on it: an outline, moving,
 * resizing through eight handles, hit testing and serialization. During a resize the stored width
 * or height may become negative. GetResidentialRectangle swaps corners to produce a positive-size
 * rectangle, Transform writes that result back, and drawing and the selection frame use the
 * normalized form. GraphPicture and GraphPointer reuse the bounds, handles and hit testing, and
 * change only drawing and their extra serialized fields. Saving writes four ints under keys built
 * with an order number, followed by the base-class data.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Globalization;
using System.Reflection;


namespace DrawControl
{
	/// <summary> Класс GraphRectangle описывает поведение графического 
	/// объекта типа прямоугольник. GraphRectangle наследуется от GraphBase
	/// и имплементирует ее поведение.
	/// </summary>
	[Serializable()]
	public class GraphRectangle : GraphBase
	{
		// Данные типа Rectangle содержит информацию о координатах левого верхнего
		// угла и размерах фигуры. rectangle - соответствует прямоугольнику.
		protected Rectangle rectangle;

		
		#region public methods

		/// <summary> GraphRectangle - конструктор по умолчанию. Отсутствие вызова 
		/// конструктора базового класса GraphBase не является недоработкой.
		/// </summary>
		public GraphRectangle() 
		{
			rectangle.X = 0;
			rectangle.Y = 0;
			rectangle.Width = 1;
			rectangle.Height = 1;
			Initialize();
		}

		/// <summary> GraphRectangle - конструктор пользователя для инициализации 
		/// свойств прямоугольника. Отсутствие вызова конструктора базового класса 
		/// GraphBase не является недоработкой.
		/// </summary>
		/// <param name="x">Координата x левого верхнего угла прямоугольника.</param>
		/// <param name="y">Координата y левого верхнего угла прямоугольника.</param>
		/// <param name="width">Ширина прямоугольника</param>
		/// <param name="height">Высота прямоугольника</param>
		internal GraphRectangle(int x, int y, int width, int height)
		{
			// The values are taken as given; a negative width or height is accepted and normalized
			// later.
			rectangle.X = x;
			rectangle.Y = y;
			rectangle.Width = width;
			rectangle.Height = height;
			Initialize();
		}
		#endregion public methods

		#region protected methods
		// The special constructor is used to deserialize values.
		protected GraphRectangle(SerializationInfo info, StreamingContext context) 
		{
			//get the name of class instance stored in first level
			string getType = info.GetString(
				String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0)); 
			//use this class name to create a new instance of the same class
			object temp = Assembly.GetExecutingAssembly().CreateInstance(getType); 
			//call LoadFromStream method of the new object
			((GraphRectangle)temp).LoadFromStream(info, 0);

			//then, initialize local members of this object with these of the stored data
			this.rectangle.X = ((GraphRectangle)temp).rectangle.X;
			// Copies the loaded bounds field by field from the temporary instance; InitSerialized
			// then runs on this object.
			this.rectangle.Y = ((GraphRectangle)temp).rectangle.Y;
			this.rectangle.Width = ((GraphRectangle)temp).rectangle.Width;
			this.rectangle.Height = ((GraphRectangle)temp).rectangle.Height;
			//call this method so as to derived class (this) can initialize derived-derived class members
			InitSerialized(info);
		}

		#endregion protected methods

		#region internal methods
		internal override int HandleCount
		{
			// Handles are numbered 1 to 8, which is the range GetHandleNumberForPoint scans.
			get { return 8; }
		}

		#region private methods

		/// <summary> SetRectangle - этот метод инициализирует свойства прямоугольника, 
		/// таким образом имитируя конструктор класса GraphRectangle.
		/// </summary>
		/// <param name="x">Координата x левого верхнего угла прямоугольника.</param>
		/// <param name="y">Координата y левого верхнего угла прямоугольника.</param>
		/// <param name="width">Ширина прямоугольника</param>
		/// <param name="height">Высота прямоугольника</param>
		protected void SetRectangle(int x, int y, int width, int height)
		{
			// Stores the values without normalizing them, so a negative size stays until Transform
			// runs.
			rectangle.X = x;
			rectangle.Y = y;
			rectangle.Width = width;
			rectangle.Height = height;
		}
		#endregion private methods

		#region static methods

		/// <summary> GetResidentialRectangle - конструктор по умолчанию пережерживающего 
		/// прямоугольника с возможностью его нормализации.
		/// </summary>
		/// <param name="x1">Координата x левого верхнего угла пережерживающего прямоугольника.</param>
		/// <param name="y1">Координата y левого верхнего угла пережерживающего прямоугольника.</param>
		/// <param name="x2">Координата x правого нижнего угла пережерживающего прямоугольника.</param>
		/// <param name="y2">Координата y правого нижнего угла пережерживающего прямоугольника.</param>
		static internal Rectangle GetResidentialRectangle(int x1, int y1, int x2, int y2)
		{
			//x1 and y1 have to be less than x2 and y2 relatively
			if(x2 < x1)
			{
				// Swapping the x values makes x1 the left edge, so the width computed below is
				// never negative.
				int t = x2;
				x2 = x1;
				x1 = t;
			}
			if(y2 < y1)
			{
				int t = y2;
				y2 = y1;
				y1 = t;
			}
			// Example: corners (50,40) and (10,20) become the rectangle (10,20,40,20).
			return new Rectangle(x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary> GetResidentialRectangle - конструктор пережерживающего прямоугольника с
		/// возможностью его нормализации.
		/// </summary>
		/// <param name="p1">Левый верхний угол пережерживающего прямоугольника.</param>
		/// <param name="p2">Правый нижний угол пережерживающего прямоугольника.</param>
		static internal Rectangle GetResidentialRectangle(Point p1, Point p2)
		{
			return GraphRectangle.GetResidentialRectangle(p1.X, p1.Y, p2.X, p2.Y);
		}
	
		/// <summary> GetResidentialRectangle - конструктор пережерживающего прямоугольника с
		/// возможностью его нормализации.
		/// </summary>
		/// <param name="r">Пережерживающий прямоугольник.</param>
		static internal Rectangle GetResidentialRectangle(Rectangle r)
		{
			// Turns the size into the far corner, so a negative size becomes a corner swap.
			// Example: (100,50,-40,20) has corners (100,50) and (60,70) and yields (60,50,40,20).
			return GraphRectangle.GetResidentialRectangle(r.X, r.Y, r.X + r.Width, r.Y + r.Height);
				
		}

		#endregion static methods

		
		/// <summary> Draw - метод, для отображения выделенного прямоугольника на 
		/// указанной поверхности.
		/// </summary>
		/// <param name="graphics">graphics - объект класса Graphics на цель вывода картинки.
		/// </param>
		internal override void Draw(Canvas canvas, Graphics graphics)
		{
			// A new Pen is made on each call from the current colour and width and is disposed
			// right after drawing.
			Pen p = new Pen(this.penColor, this.penWidth);
			graphics.DrawRectangle(p, GetResidentialRectangle(this.rectangle));
			p.Dispose();
		}


		/// <summary> Move - метод, который перемещает прямоугольник на указанное 
		/// расстояние.
		/// </summary>
		/// <param name="dx">Координата смещения по x.</param>
		/// <param name="dy">Координата смещения по y.</param>
		internal override void Move(int dx, int dy)
		{
			// Only the position moves; the size, including a negative one, is kept.
			this.rectangle.X = this.rectangle.X + dx;
			this.rectangle.Y = this.rectangle.Y + dy;
		}

		internal override void SetBounds(int left, int top, int width, int height)
		{
			// Overwrites all four values as given, without normalizing them.
			this.rectangle.X = left;
			this.rectangle.Y = top;
			this.rectangle.Width = width;
			this.rectangle.Height = height;
		}

		/// <summary> GetHandle - метод, возвращающий координаты точки 
		/// на прямоугольнике, где располагается указанный handle.
		/// </summary>
		/// <param name="handleNumber">Порядковый номер привязки, согласно статическому
		/// классу GraphHandles.</param>
		internal override Point GetHandle(int handleNumber)
		{
			int x, y;
			// Integer division truncates toward zero. Example: X 10 and Width 25 give a centre of
			// 22.
			int xCenter = rectangle.X + rectangle.Width / 2;
			int yCenter = rectangle.Y + rectangle.Height / 2;
			x = rectangle.X;
			y = rectangle.Y;
			// A number outside the eight handles leaves the top-left corner set above.
			switch(handleNumber)
			{
				case (int)GraphHandles.topLeft:
				{
					x = rectangle.X;
					y = rectangle.Y;
					break;
				}
				case (int)GraphHandles.top:
				{
					x = xCenter;
					y = rectangle.Y;
					break;
				}
				case (int)GraphHandles.topRight:
				{
					x = rectangle.Right;
					y = rectangle.Y;
					break;
				}
				case (int)GraphHandles.right:
				{
					x = rectangle.Right;
					y = yCenter;
					break;
				}
				case (int)GraphHandles.bottomRight:
				{
					x = rectangle.Right;
					y = rectangle.Bottom;
					break;
				}
				case (int)GraphHandles.bottom:
				{
					x = xCenter;
					y = rectangle.Bottom;
					break;
				}
				case (int)GraphHandles.bottomLeft:
				{
					x = rectangle.X;
					y = rectangle.Bottom;
					break;
				}
				case (int)GraphHandles.left:
				{
					x = rectangle.X;
					y = yCenter;
					break;
				}
						
			}
			return new Point(x, y);
		}

		/// <summary> SetHandle - метод, перемещает handle в новую точку. Функция GetHandle
		/// является обратной для этой функции</summary>
		/// <param name="point">Новые координаты handle привязки.</param>
		/// <param name="handleNumber">Порядковый номер handle привязки, согласно статическому
		/// классу GraphHandles.</param>
		internal override void SetHandle(Point point, int handleNumber)
		{
			// Right and Bottom are X+Width and Y+Height, so the edges a handle does not move stay
			// where they are.
			int left = rectangle.Left;
			int top = rectangle.Top;
			int right = rectangle.Right;
			int bottom = rectangle.Bottom;
			switch(handleNumber)
			{
				case (int)GraphHandles.topLeft:
				{
					left = point.X;
					top = point.Y;
					break;
				}
				case (int)GraphHandles.top:
				{
					top = point.Y;
					break;
				}
				case (int)GraphHandles.topRight:
				{
					right = point.X;
					top = point.Y;
					break;
				}
				case (int)GraphHandles.right:
				{
					right = point.X;
					break;
				}
				case (int)GraphHandles.bottomRight:
				{
					right = point.X;
					bottom = point.Y;
					break;
				}
				case (int)GraphHandles.bottom:
				{
					bottom = point.Y;
					break;
				}
				case (int)GraphHandles.bottomLeft:
				{
					left = point.X;
					bottom = point.Y;
					break;
				}
				case (int)GraphHandles.left:
				{
					left = point.X;
					break;
				}
						
			}
			// The rectangle is rebuilt from its four edges, so dragging an edge past the opposite
			// one gives a negative size. Example: (10,10,50,30) with the right handle dragged to x
			// 5 has left 10 and right 5, giving a width of -5.
			SetRectangle(left, top, right - left, bottom - top);
		}

		/// <summary> GetBounds - этот метод отвечает на вопрос, какой размер и
		/// координаты имеет выделенный прямоугольник.
		/// </summary>
		/// <returns> Метод возвращает информацию о выделенном прямоугольнике.</returns>
		internal override Rectangle GetBounds()
		{
			// Returns the stored bounds as they are, which may have a negative size.
			return this.rectangle;
		}
			
		/// <summary> GetDrawingArea - метод отвечает за нормализацию выделенного прямоугольника.
		/// </summary>
		/// <returns> Метод возвращает пережерживающий прямоугольник.</returns>
		internal override Rectangle GetDrawingArea(Canvas canvas)
		{
			int xCoefficient = this.rectangle.X;
			int yCoefficient = this.rectangle.Y;
			int sizeX = this.rectangle.Width;
			int sizeY = this.rectangle.Height;
			// A negative width moves X to the true left edge. Example: X 100 and width -40 give X
			// 60 and width 40.
			if(sizeX < 0)
			{
				xCoefficient += sizeX;
				sizeX = Math.Abs(sizeX);
			}
			if(sizeY < 0)
			{
				yCoefficient += sizeY;
				sizeY = Math.Abs(sizeY);
			}
			//Creating normalized rectangle expanded by 10 on each side and specifying its coordinates.
			Rectangle normalizedAndExpandedSelectionRectangle = new Rectangle(xCoefficient, yCoefficient, sizeX, sizeY);
			// Grows the frame by 10 on each side. Example: a normalized (60,50,40,20) becomes
			// (50,40,60,40).
			normalizedAndExpandedSelectionRectangle.Width += 20;
			normalizedAndExpandedSelectionRectangle.Height += 20;
			normalizedAndExpandedSelectionRectangle.X -= 10;
			normalizedAndExpandedSelectionRectangle.Y -= 10;
			return normalizedAndExpandedSelectionRectangle;
		}


		/// <summary> GetHandleNumberForPoint - этот метод отвечает на вопрос на каком привязке возможно выполнить 
		/// действия, такие как удаление, перемещение.
		/// </summary>
		/// <param name="point">Координаты прямоугольника по которым мы орпределяем, можно ли совершить над привязкой
		/// какие либо действия.</param>
		/// <returns> Метод возвращает номер привязки. Если нельзя совершить над привязкой никаких 
		/// действий возвращается -1. Если привязку нельзя нажать но можно выполнить действия с фигурой 
		/// возвращается 0. </returns>
		internal override int GetHandleNumberForPoint(Point point)
		{
			// Handles are tested only on a selected shape, starting at handle 1; the first handle
			// rectangle that contains the point wins.
			if(this.IsSelected())
				for(int i = 1; i <= this.HandleCount; i++)
					if(GetHandleRectangle(i).Contains(point))
						return i;
			
			// A point inside the body but on no handle reports GraphHandles.None; a point
			// elsewhere reports -1.
			if(this.IsHitByPoint(point))
				return (int)GraphHandles.None;
			else
				return -1;
		}

		/// <summary> IsHitByPoint - метод для нажатия на фигуру, которая была указана.
		/// </summary>
		/// <param name="point">Точка, в которую мы хотим нажать.</param>
		/// <returns> Метод возвращает true - если прямоугольник полностью или 
		/// частично покрывает точку. </returns>
		internal override bool IsHitByPoint(Point point)
		{
			// Tests the stored bounds, not the expanded selection frame.
			return this.rectangle.Contains(point);
		}

		/// <summary> IsFullyInRectangle - метод для нажатия на фигуру, которая была указана.
		/// Происходит проверка шкрабления курсора над фигурой.
		/// </summary>
		/// <param name="rectangle">Прямоугольник, который указывает, где пользователь 
		/// кликнул мышью.</param>
		/// <returns> Метод возвращает true - если выбранный курсором фигурой прямоугольник 
		/// пересекается с выделенной обласью. </returns>
		internal override bool IsFullyInRectangle(Rectangle rectangle)
		{
			// The parameter hides the field, so this.rectangle is needed to reach the stored
			// bounds; touching edges do not count as intersecting.
			return this.rectangle.IntersectsWith(rectangle);
		}

		/// <summary> Transform - метод реализующий нормализацию прямоугольника. Если ширина и 
		/// высота прямоугольника меньше нуля.
		/// </summary>
		internal override void Transform()
		{
			// Writes the corner-swapped form back, leaving the width and height non-negative.
			rectangle = GetResidentialRectangle(this.rectangle);
		}
		#endregion internal methods

		#region Serialize
		//Puts the needed data into the provided SerializationInfo
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			//first of all, put in output stream the name of full class
			info.AddValue(String.Format(GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0), GetType().FullName);
			//then, put in output stream all other data stored in this class
			SaveToStream(info, 0);
		}

		protected override void SaveToStream(SerializationInfo info, int orderNumber)
		{
			// X is stored under the plain name, and Y, Width and Height under that name with a
			// suffix appended. LoadFromStream must build the same keys with the same order number.
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷"), orderNumber), this.rectangle.X);
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷") + ".Y", orderNumber), this.rectangle.Y);
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷") + ".Width", orderNumber), this.rectangle.Width);
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷") + ".Height", orderNumber), this.rectangle.Height);
			// The base-class fields are written after the four bounds values, under the same order
			// number.
			SaveBaseObjectsToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			this.rectangle.X = (int)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷"), orderNumber), typeof(int));
			this.rectangle.Y = (int)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷") + ".Y", orderNumber), typeof(int));
			this.rectangle.Width = (int)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷") + ".Width", orderNumber), typeof(int));
			this.rectangle.Height = (int)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n訫慦愝䴩怲城牍佯牽灏卭扷") + ".Height", orderNumber), typeof(int));
			// The base-class fields are read after the bounds, mirroring SaveToStream.
			LoadBaseObjectsFromStream(info, orderNumber);
		}
		#endregion Serialize
	}
}
