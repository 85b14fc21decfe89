using System;
using System.Collections.Generic;

namespace QUAVIRA.Collections.Generic
{
    /// <summary>
    /// Sorted collection kept in a red-black tree: adding and removing take O(log n). Equal
    /// values are allowed; a new value goes after those equal to it.
    /// </summary>
    public class RedBlackTree<T> where T : IComparable<T>
    {
        private Node root;
        private int count;

        /// <summary>
        /// The top of the tree, or null when it is empty.
        /// </summary>
        protected Node Root
        {
            get { return root; }
        }

        public int Count
        {
            get { return count; }
        }

        public Node Add(T value)
        {
            Node parent = null;
            Node current = root;
            bool left = false;
            while (current != null)
            {
                parent = current;
                left = value.CompareTo(current.Value) < 0;
                current = left ? current.Left : current.Right;
            }
            Node node = new Node(value) { Parent = parent, IsRed = true };
            if (parent == null)
                root = node;
            else if (left)
                parent.Left = node;
            else
                parent.Right = node;
            count++;
            FixAfterAdd(node);
            return node;
        }

        public void Remove(Node node)
        {
            // A node with two children swaps its value with its successor, which has at most one.
            if (node.Left != null && node.Right != null)
            {
                Node successor = node.Right.GetLeftMost();
                node.Value = successor.Value;
                node = successor;
            }
            Node child = node.Left ?? node.Right;
            if (child != null)
            {
                Replace(node, child);
                if (!node.IsRed)
                    FixAfterRemove(child);
            }
            else if (node.Parent == null)
            {
                root = null;
            }
            else
            {
                if (!node.IsRed)
                    FixAfterRemove(node);
                Replace(node, null);
            }
            count--;
        }

        private void Replace(Node node, Node replacement)
        {
            if (replacement != null)
                replacement.Parent = node.Parent;
            if (node.Parent == null)
                root = replacement;
            else if (node == node.Parent.Left)
                node.Parent.Left = replacement;
            else
                node.Parent.Right = replacement;
        }

        private static bool IsRed(Node node)
        {
            return node != null && node.IsRed;
        }

        private void RotateLeft(Node node)
        {
            Node right = node.Right;
            node.Right = right.Left;
            if (right.Left != null)
                right.Left.Parent = node;
            Replace(node, right);
            right.Left = node;
            node.Parent = right;
        }

        private void RotateRight(Node node)
        {
            Node left = node.Left;
            node.Left = left.Right;
            if (left.Right != null)
                left.Right.Parent = node;
            Replace(node, left);
            left.Right = node;
            node.Parent = left;
        }

        private void FixAfterAdd(Node node)
        {
            while (node != root && IsRed(node.Parent))
            {
                Node parent = node.Parent;
                Node grandParent = parent.Parent;
                bool parentIsLeft = parent == grandParent.Left;
                Node uncle = parentIsLeft ? grandParent.Right : grandParent.Left;
                if (IsRed(uncle))
                {
                    parent.IsRed = false;
                    uncle.IsRed = false;
                    grandParent.IsRed = true;
                    node = grandParent;
                    continue;
                }
                if (parentIsLeft && node == parent.Right)
                {
                    RotateLeft(parent);
                    node = parent;
                    parent = node.Parent;
                }
                else if (!parentIsLeft && node == parent.Left)
                {
                    RotateRight(parent);
                    node = parent;
                    parent = node.Parent;
                }
                parent.IsRed = false;
                grandParent.IsRed = true;
                if (parentIsLeft)
                    RotateRight(grandParent);
                else
                    RotateLeft(grandParent);
            }
            root.IsRed = false;
        }

        private void FixAfterRemove(Node node)
        {
            while (node != root && !IsRed(node))
            {
                Node parent = node.Parent;
                bool isLeft = node == parent.Left;
                Node sibling = isLeft ? parent.Right : parent.Left;
                if (IsRed(sibling))
                {
                    sibling.IsRed = false;
                    parent.IsRed = true;
                    if (isLeft)
                        RotateLeft(parent);
                    else
                        RotateRight(parent);
                    sibling = isLeft ? parent.Right : parent.Left;
                }
                if (!IsRed(sibling.Left) && !IsRed(sibling.Right))
                {
                    sibling.IsRed = true;
                    node = parent;
                    continue;
                }
                if (isLeft && !IsRed(sibling.Right))
                {
                    sibling.Left.IsRed = false;
                    sibling.IsRed = true;
                    RotateRight(sibling);
                    sibling = parent.Right;
                }
                else if (!isLeft && !IsRed(sibling.Left))
                {
                    sibling.Right.IsRed = false;
                    sibling.IsRed = true;
                    RotateLeft(sibling);
                    sibling = parent.Left;
                }
                sibling.IsRed = parent.IsRed;
                parent.IsRed = false;
                if (isLeft)
                {
                    sibling.Right.IsRed = false;
                    RotateLeft(parent);
                }
                else
                {
                    sibling.Left.IsRed = false;
                    RotateRight(parent);
                }
                node = root;
            }
            node.IsRed = false;
        }

        /// <summary>
        /// A node of the tree, holding one value.
        /// </summary>
        public class Node
        {
            internal Node(T value)
            {
                Value = value;
            }

            public T Value { get; internal set; }

            internal Node Left;
            internal Node Right;
            internal Node Parent;
            internal bool IsRed;

            /// <summary>
            /// The node with the smallest value below (and including) this one.
            /// </summary>
            public Node GetLeftMost()
            {
                Node node = this;
                while (node.Left != null)
                    node = node.Left;
                return node;
            }
        }
    }
}
