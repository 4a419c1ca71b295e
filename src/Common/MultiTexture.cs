using UnityEngine;

namespace CommonScripts.Common
{
	/// <summary>
	/// 动态帧率
	/// </summary>
	public class MultiTexture : MonoBehaviour
	{
		[SerializeField]
		private int _colCount = 4;
		[SerializeField]
		private int _rowCount = 4;
		[SerializeField]
		private string _textureStr = "_MainTex";
        [SerializeField]
		private Renderer _renderer;

		/// <summary>
		/// Frame count cycled through; with the 4x4 default grid only the first 4 cells, the top
		/// row, are shown.
		/// </summary>
		private int _totalCells = 4;

		private int _rowNumber;

		private int _colNumber;

		private Vector2 _offset;

		private int _fps = 10;


		void Awake()
		{
            if (!_renderer)
            {
				_renderer = GetComponent<Renderer>();

			}
		}



        void Update()
		{
			SetSpriteAnimation(_colCount, _rowCount, _rowNumber, _colNumber, _totalCells, _fps);

		}


		void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps)
		{
			// 计算index

			int index = (int)(Time.time * fps) % totalCells;

			// 设置缩放比例

			// repeat 连续贴图,图片的大小

			Vector2 size = new Vector2(1.0f / colCount, 1.0f / rowCount);



			//split into horizontal and vertical index

			int uIndex = index % colCount;

			// Rows run top to bottom, so with 4 columns cell 5 is row 1, column 1.
			int vIndex = index / colCount;



			// build offset

			// v coordinate is the bottom of the image in opengl so we need to invert.

			_offset = new Vector2((uIndex + colNumber) * size.x, (1.0f - size.y) - (vIndex + rowNumber) * size.y);

			// Renderer.material makes a per-renderer material instance, so other objects sharing
			// the material are unaffected.
			_renderer.material.SetTextureOffset(_textureStr, _offset);

			_renderer.material.SetTextureScale(_textureStr, size);

		}
	}
}
