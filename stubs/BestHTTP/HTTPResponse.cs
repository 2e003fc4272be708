// Stand-in for BestHTTP: HTTPResponse (the body as bytes, text, or a placeholder texture; images are not decoded).
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string _text;
        private Texture2D _texture;

        internal HTTPResponse(byte[] data)
        {
            Data = data ?? new byte[0];
        }

        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get
            {
                if (_text == null)
                {
                    _text = Encoding.UTF8.GetString(Data);
                }
                return _text;
            }
        }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (_texture == null)
                {
                    // A blank 2x2 texture whatever the body holds, where BestHTTP loads the image
                    // bytes into it.
                    _texture = new Texture2D(2, 2);
                }
                return _texture;
            }
        }
    }
}
